/*
 * Lays out an image-labelled button horizontally, with the image docked left and the label to its
 * right.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class HorizontalImageLabelledButton : ImageLabelledButton
    {
        public HorizontalImageLabelledButton() : base()
        {
            LabelLocation = Dock.Right;
            LabelVerticalAlignment = VerticalAlignment.Center;
            LabelHorizontalAlignment = HorizontalAlignment.Left;
            LabelFontSize = Fonts.Medium;
            ImageMargin = new Thickness(20, 2, 2, 2);
            ImageWidth = 66;
            ImageHeight = 66;
            LabelMaxWidth = 57;
            ImageLocation = Dock.Left;
            // An image height of 66 plus 2 top and 2 bottom margin makes 70, so a minimum height
            // of 71 leaves room for the image.
            MinHeight = 71;
        }
    }
}
