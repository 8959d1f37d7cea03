/*
 * Picks the brush for a channel: its own color when enabled and gray when disabled. values[0] must
 * be the drawing-library Color and values[1] a bool. Any other input returns a default
 * SolidColorBrush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using Velbebex.Common.Types.Drawing;
using Color=System.Windows.Media.Color;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class EnabledDisabledChannelColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Velbebex.Common.Types.Drawing.Color foregroundColor;
            // There is no length check, so fewer than two values throws IndexOutOfRangeException.
            if (values[0] is Velbebex.Common.Types.Drawing.Color)
            {
                foregroundColor = (Velbebex.Common.Types.Drawing.Color) values[0];
            }
            else
            {
                // A parameterless SolidColorBrush has a transparent color, so a channel with bad
                // input draws nothing.
                return new SolidColorBrush();
            }

            if (!(values[1] is bool))
            {
                return new SolidColorBrush();
            }

            if (!(bool) values[1])
            {
                return new SolidColorBrush(Colors.Gray);
            }

            // The Color alias refers to the WPF type. Each channel is copied separately, which
            // keeps the source alpha.
            Color brushColor = new Color();

            brushColor.A = foregroundColor.A;
            brushColor.R = foregroundColor.R;
            brushColor.G = foregroundColor.G;
            brushColor.B = foregroundColor.B;

            return new SolidColorBrush(brushColor);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
