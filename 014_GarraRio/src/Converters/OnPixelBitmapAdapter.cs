using System.Windows;
using System.Windows.Media.Imaging;
using GarraRio.Wpf.Controls;

namespace Converters;

/// <summary>
/// Wraps an <see cref="OnPixelBitmap"/> so a rendered bitmap can be assigned to it
/// and its current size queried.
/// </summary>
internal sealed class OnPixelBitmapAdapter
{
    private readonly OnPixelBitmap bitmap;

    public OnPixelBitmapAdapter(OnPixelBitmap bitmap)
    {
        this.bitmap = bitmap;
    }

    /// <summary>
    /// Replaces whatever bitmap the control showed before.
    /// </summary>
    public void SetSource(WriteableBitmap source)
    {
        bitmap.Source = source;
    }

    public UIElement Element
    {
        get { return bitmap; }
    }

    /// <summary>
    /// Both sizes come from WPF layout and stay zero until the control has been measured and
    /// arranged.
    /// </summary>
    public double ActualWidth
    {
        get { return bitmap.ActualWidth; }
    }

    public double ActualHeight
    {
        get { return bitmap.ActualHeight; }
    }
}
