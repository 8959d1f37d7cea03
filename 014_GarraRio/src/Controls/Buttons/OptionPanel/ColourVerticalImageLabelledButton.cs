/*
 * Preset layout for the colour image-and-label button: the constructor stacks the image above a
 * centred label and takes sizes, margins and font from shared definitions. Anything not set here
 * keeps the base class default, and callers can still override these values after construction.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions.Buttons;
using static Velbebex.Services.Definitions.Buttons.ImageAndIconButtons;
using static System.Windows.Thickness;
using static Velbebex.Services.Definitions.Fonts;

namespace GarraRio.Wpf.Controls.Buttons.OptionPanel;

internal sealed class ColourVerticalImageLabelledButton : ColourImageLabelledButton
{
  public ColourVerticalImageLabelledButton()
  {
    ImageLocation = Dock.Top;
    ImageWidth = ImageAndIconButtons.ImageWidth;
    ImageHeight = ImageAndIconButtons.ImageHeight;
    ImageMargin = new Thickness(left: Space2Pt, top: GapBetweenElementsInButton, right: Space2Pt, bottom: GapBetweenElementsInButton);
    LabelLocation = Dock.Bottom;
    LabelHorizontalAlignment = HorizontalAlignment.Center;
    LabelVerticalAlignment = VerticalAlignment.Center;
    LabelMaxWidth = LabelWidth;
    LabelMargin = new Thickness(left: Space2Pt, top: Space2Pt, right: Space2Pt, bottom: GapBetweenElementsInButton);
    // The fixed minimum width stops a short label from shrinking the button below 78 units.
    MinWidth = 78;
    VerticalAlignment = VerticalAlignment.Top;
    LabelFontSize = ExtraSmall;
  }
}
