/*
 * Lays out a labelled image button with its label and image both docked left. It sets fixed label
 * and image sizes, margins, a minimum size, a border and a normal corner radius, all as local
 * values.
 */
using System.Windows;
using System.Windows.Controls;
using Converters;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class HorizontalImageLabelledTableButton : ImageLabelledButton
    {
        public HorizontalImageLabelledTableButton() {
            LabelLocation = Dock.Left;
            LabelFontSize = Fonts.Medium;
            LabelHorizontalAlignment = HorizontalAlignment.Left;
            LabelVerticalAlignment = VerticalAlignment.Center;
            LabelMaxWidth = 57;
            LabelHeight = 12;
            LabelMargin = new Thickness(7);
            ImageLocation = Dock.Left;
            ImageWidth = 72;
            ImageHeight = 12;
            ImageMargin = new Thickness(20, 7, 20, 7);
            MinWidth = 73;
            MinHeight = 33;
            // This runs after the base constructor sets a zero border, so this thickness of 3
            // replaces it.
            BorderThickness = new Thickness(3);
            CornerRadius = new CornerRadius(CornerRadii.CornerRadiusNormal);
        }
    }
}
