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
  Literal,

  // The names the signals' Draw methods and the views use: min/max bars per pixel, or the average line.
  MaxMin = MinMax,
  /// <summary>
  /// Each alias has the same numeric value as its target, so a switch on MinMax or Average also
  /// catches these names. Listing an alias and its target as two cases does not compile.
  /// </summary>
  Min_Max = MinMax,
  Basic = MinMax,
  Interlaced = MinMax,
  Line = MinMax,
  LinesAndStems = MinMax,
  Averages = Average,
  Fast = Average,
  Plot = Average,
  XOver = Average
}
