using System.Drawing;
using BrivaVik.Ranges;

internal interface IYAxisScale
{
    int Index { get; }

    Rectangle YAxisRectangle { get; }

    RangeD MaximumRange { get; }

    RangeD MinimumRange { get; }

    RangeD GetFirstChannelRange();

    RangeD SetFirstChannelRange(RangeD range);

    void Dispose();
}

// the static helper of IYAxisScale (.NET Framework allows no static members in an interface)
internal static class YAxisScale
{
    /// <summary>
    /// Screen Y grows downward, so the pixel at bounds.Bottom maps to range.Low and bounds.Top maps
    /// to range.High. Example: range 0..100, height 200, Bottom 250, pixel 150 gives 0.5 * 100 + 0
    /// = 50.
    /// </summary>
    internal static double ComputeValueFromPixel(int pixel, Rectangle bounds, RangeD range)
    {
        double unitsPerPixel = range.Length / bounds.Height;
        int offset = bounds.Bottom - pixel;

        return unitsPerPixel * offset + range.Low;
    }
}
