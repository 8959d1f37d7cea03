/*
 * Lays out an ImageLabelledButton as a column, with a 33-pixel square image docked on top and the
 * label below it, both aligned to the top.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons;

internal sealed class VerticalImageLabelledWideButton : ImageLabelledButton
{
    public VerticalImageLabelledWideButton()
    {
        // Height is fixed at 76, but width has only a minimum of 46, so the button can grow
        // sideways.
        MinHeight = 76;
        MaxHeight = 76;
        MinWidth = 46;
        ImageWidth = 33;
        ImageHeight = 33;
        ImageMargin = new(2, 20, 2, 2);
        LabelMaxWidth = 9;
        ImageLocation = Dock.Top;
        LabelLocation = Dock.Bottom;
        LabelHorizontalAlignment = HorizontalAlignment.Center;
        VerticalAlignment = VerticalAlignment.Top;
        LabelVerticalAlignment = VerticalAlignment.Top;
        LabelFontSize = Fonts.ExtraSmall;
    }
}
