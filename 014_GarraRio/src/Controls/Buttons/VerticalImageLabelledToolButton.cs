/*
 * Sets the layout of a tool button based on MoreToolsButton: the image is docked at the top and a
 * centred label sits below it, in a cell fixed at 80 high and 78 wide.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons;

internal sealed class VerticalImageLabelledToolButton : MoreToolsButton
{
    public VerticalImageLabelledToolButton()
    {
        // Matching minimum and maximum values pin the button to exactly 80 by 78, whatever its
        // content.
        MinHeight = 80;
        MaxHeight = 80;
        MinWidth = 78;
        MaxWidth = 78;
        ImageWidth = 75;
        ImageHeight = 67;
        ImageMargin = new(20, 7, 20, 2);
        LabelMargin = new(3, 7, 3, 7);
        LabelMaxWidth = 55;
        LabelHorizontalAlignment = HorizontalAlignment.Center;
        VerticalAlignment = VerticalAlignment.Top;
        LabelVerticalAlignment = VerticalAlignment.Center;
        LabelLocation = Dock.Bottom;
        ImageLocation = Dock.Top;
        LabelFontSize = Fonts.ExtraSmall;
        // Relative resource path for the beta badge image.
        BetaIconResource = "Icons/BetaIcon.png";
    }
}
