namespace BrivaVik.Signals;

/// <summary>
/// Drawing methods.
/// </summary>
public enum DrawingMethods
{
  /// <summary>
  /// Choose MinMax if there are more than 3 datapoints to be shown per screen pixel.
  /// Otherwise, choose Literal.
  /// </summary>
  MinMax,

  /// <summary>
  /// Draws each pixel column with the average value of the datapoints assigned to that column.
  /// </summary>
  Average,

  /// <summary>
  /// Draws every datapoint with a separate straight line.
  /// </summary>
  Literal
}
