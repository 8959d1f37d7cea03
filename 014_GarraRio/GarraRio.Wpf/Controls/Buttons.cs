using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    ///     Shows a bitmap drawn in device pixels one to one: the image is not stretched, and its pixels fall
    ///     on the screen's pixels.
    /// </summary>
    internal sealed class OnPixelBitmap : Image
    {
        public OnPixelBitmap()
        {
            Stretch = Stretch.None;
            SnapsToDevicePixels = true;
            UseLayoutRounding = true;
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
        }
    }
}

namespace GarraRio.Wpf.Controls.Buttons
{
    /// <summary>A button of a window's title bar (minimize, restore, close …).</summary>
    internal sealed class TitleBarImageButton : ThemedImageButton
    {
        public TitleBarImageButton()
        {
            Width = 24;
            Height = 24;
            Focusable = false;
        }
    }

    /// <summary>A small image button as used beside up/down groups and lozenges.</summary>
    internal class UpDownImageButton : ImageButton
    {
        public UpDownImageButton()
        {
            ImageWidth = 24;
            ImageHeight = 24;
        }
    }

    /// <summary>An image button whose image may be drawn in a colour of its own (a channel's colour).</summary>
    internal class ColourImageButton : ImageButton
    {
    }

    /// <summary>A button with its image above its label.</summary>
    internal class VerticalImageLabelledButton : ImageLabelledButton
    {
        public VerticalImageLabelledButton()
        {
            ImageLocation = Dock.Top;
            LabelLocation = Dock.Bottom;
            LabelHorizontalAlignment = HorizontalAlignment.Center;
            LabelVerticalAlignment = VerticalAlignment.Top;
            LabelFontSize = Velbebex.Services.Definitions.Fonts.ExtraSmall;
            ImageMargin = new Thickness(2);
            ImageWidth = 48;
            ImageHeight = 48;
            LabelMaxWidth = 70;
        }
    }

    /// <summary>A tool's button in the "more tools" panel: image above label, the width of a panel column.</summary>
    internal sealed class VerticalImageLabelledPanelButton : VerticalImageLabelledButton
    {
        public VerticalImageLabelledPanelButton()
        {
            MinWidth = 78;
            VerticalAlignment = VerticalAlignment.Top;
        }
    }
}

namespace GarraRio.Wpf.Measurements.MeasurementEditSettings
{
    /// <summary>The base of the views that edit a measurement's settings.</summary>
    internal class MeasurementEditViewBase : System.Windows.Controls.UserControl
    {
    }
}
