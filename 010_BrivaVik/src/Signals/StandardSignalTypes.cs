namespace BrivaVik.Signals;

/// <summary>
/// Standard signal types.
/// </summary>
public enum StandardSignalTypes
{
  /// <summary>
  /// Ordinary sinewave.
  /// </summary>
  SineWave,

  /// <summary>
  /// The triangular wave.
  /// </summary>
  TriangularWave,

  /// <summary>
  /// The square wave.
  /// </summary>
  SquareWave,

  /// <summary>
  /// Alias sharing the underlying value of SineWave, so the two compare equal.
  /// </summary>
  Sine = SineWave
}
