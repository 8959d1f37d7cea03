using System;
using System.Windows.Data;
using System.Windows.Media;
using Colors = System.Windows.Media.Colors;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts from an Item Colour, a Selected state and a foreground brush to a text colour for the GridView rows and Sort Headers.
    /// </summary>
    internal sealed class SelectedColourConverter : IMultiValueConverter
    {
        #region Member Functions
        /// <summary>
        /// Convert the three inputs to a colour brush for the output.
        /// </summary>
        /// <param name="values">0th parameter is the Color of the item, 1st parameter is Is Selected; 2nd parameter is the foreground brush.</param>
        /// <param name="targetType">The type to convert to (unused).</param>
        /// <param name="parameter">The parameter for conversion (unused).</param>
        /// <param name="culture">The culture (should be fixed, (unused)).</param>
        /// <returns>The item colour when selected, otherwise the foreground colour; black when no item colour is provided.</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // We understand that:
            // values[0] is the item colour (in Bright or Regular format from the database).
            // values[1] is whether the control is Selected or not, as a Boolean.
            // values[2] is the foreground brush used when the item is not selected.
            if (values[0] is Velbebex.Common.Types.Drawing.Color probeColor)
            {
                // values[1] and values[2] are read without a length check, so the binding must
                // supply all three entries. A non-bool selection counts as unselected.
                bool isSelected = values[1] is bool isSelectedAsBool ? isSelectedAsBool : false;

                // When no foreground brush is bound, black is used for the unselected case.
                if (values[2] is not SolidColorBrush foregroundColorBrush)
                {
                    foregroundColorBrush = new SolidColorBrush(Colors.Black);
                }

                // The foreground colour is copied into the Velbebex colour type so both branches
                // have one type. The selected case keeps the item colour's own alpha.
                var actualColour = isSelected
                                       ? probeColor
                                       : Velbebex.Common.Types.Drawing.Color.FromArgb(foregroundColorBrush.Color.A, foregroundColorBrush.Color.R, foregroundColorBrush.Color.G, foregroundColorBrush.Color.B);

                // Color is a struct that starts with every channel at zero. All four channels are
                // set, so the alpha comes from the source rather than staying transparent.
                var mediaColour = new Color();
                mediaColour.A = actualColour.A;
                mediaColour.R = actualColour.R;
                mediaColour.G = actualColour.G;
                mediaColour.B = actualColour.B;

                // A new brush is created on every call; the bound foreground brush is never
                // returned directly.
                return new SolidColorBrush(mediaColour);
            }

            // Without an item colour the result is black, even when a foreground brush is bound.
            return new SolidColorBrush(Colors.Black);
        }

        /// <summary>
        /// Convert back from brush to enabled/selected is not implemented.
        /// </summary>
        /// <param name="value">Unused.</param>
        /// <param name="targetTypes">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <exception cref="InvalidOperationException">Always thrown.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) => throw new InvalidOperationException();
        #endregion
    }
}
