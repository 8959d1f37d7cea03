using System.Drawing;
using BrivaVik.Ranges;

namespace MelnoZa.Common;

/// <summary>
/// Represents the data of a plot drawn on the BarGraph.
/// </summary>
public class BarGraphData : BarGraphData<object>
{
    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="BarGraphData"/> class.
    /// </summary>
    /// <param name="value">Value to be drawn</param>
    /// <param name="name">Name of the plot</param>
    /// <param name="color">Color of the plot</param>
    public BarGraphData(double value, string name, Color color) : base(value, name, color)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BarGraphData"/> class.
    /// </summary>
    /// <param name="value">Value to be drawn</param>
    /// <param name="name">Name of the plot</param>
    /// <param name="color">Color of the plot</param>
    /// <param name="range">The input range that this bar represents. When the bar graph is horizontal, this range is often 1km wide, and the BarLength specifies the actual measured distance.</param>
    public BarGraphData(double value, string name, Color color, RangeD range) : base(value, name, color, range)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BarGraphData"/> class.
    /// </summary>
    /// <param name="value">Value to be drawn</param>
    /// <param name="name">Name of the plot</param>
    /// <param name="color">Color of the plot</param>
    /// <param name="range">The input range that this bar represents. When the bar graph is horizontal, this range is often 1km wide, and the BarLength specifies the actual measured distance.</param>
    public BarGraphData(double value, string name, Color color, RangeD range, int counter, int counterOver)
        : base(value, name, color, range, counter, counterOver)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BarGraphData"/> class.
    /// </summary>
    /// <param name="value">Value to be drawn</param>
    /// <param name="variation">Range encompassing all variation around the main value (one side only)</param>
    /// <param name="name">Name of the plot</param>
    /// <param name="color">Color of the plot</param>
    /// <param name="range">The input range that this bar represents. When the bar graph is horizontal, this range is often 1km wide, and the BarLength specifies the actual measured distance.</param>
    public BarGraphData(double value, RangeD variation, string name, Color color, RangeD range, int counter, int counterOver) : base(value, variation, name, color, range, counter, counterOver)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BarGraphData"/> class.
    /// </summary>
    /// <param name="value">Value to be drawn</param>
    /// <param name="value2">Value to be drawn (other side)</param>
    /// <param name="name">Name of the plot</param>
    /// <param name="color">Color of the plot</param>
    /// <param name="color2">Color of the plot (other side)</param>
    /// <param name="minMax">Range of the plot (width measures)</param>
    public BarGraphData(double value, double valueWidth, double value2, string name, Color color, Color color2, RangeD minMax, int counter, int counterOver)
        : base(value, valueWidth, value2, name, color, color2, minMax, counter, counterOver)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BarGraphData"/> class.
    /// </summary>
    /// <param name="value">Value to be drawn</param>
    /// <param name="value2">Value to be drawn (other side)</param>
    /// <param name="variation">Variation (error margins) of the plots</param>
    /// <param name="name">Name of the plot</param>
    /// <param name="color">Color of the plot</param>
    /// <param name="color2">Color of the plot (other side)</param>
    /// <param name="range">Range of the plot (width measures)</param>
    public BarGraphData(double value, double valueWidth, double value2, RangeD variation, string name, Color color, Color color2, RangeD range, int counter, int counterOver) : base(value, valueWidth, value2, variation, name, color, color2, range, counter, counterOver)
    {
    }
    #endregion
}
