/*
 * Preconfigures ImageLabelledButton as a compact variant: an 8 by 8 image docked Left with a
 * 2-unit margin, a label docked Bottom in the extra-small font and capped at 50 wide, and a
 * minimum height of 44. Attributes set on the element in XAML are applied after this constructor
 * runs, so they replace these defaults.
 */
using System.Windows;

using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class SmallImageLabelledButton : ImageLabelledButton
    {
        public SmallImageLabelledButton()
        {
            LabelLocation = System.Windows.Controls.Dock.Bottom;
            LabelHorizontalAlignment = HorizontalAlignment.Left;
            MinHeight = 44;
            LabelVerticalAlignment = VerticalAlignment.Center;
            ImageMargin = new Thickness(2, 2, 2, 2);
            LabelFontSize = Fonts.ExtraSmall;
            ImageLocation = System.Windows.Controls.Dock.Left;
            ImageHeight = 8;
            LabelMaxWidth = 50;
            ImageWidth = 8;
        }
    }
}
