/*
 * Converts the drawing library's color into a WPF solid brush for binding.
 */
using Velbebex.Common.Types.Drawing;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChannelColourConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-color input gets a new brush built with its default color.
            if (value is not Velbebex.Common.Types.Drawing.Color color) return new SolidColorBrush();
            // Channels are copied one by one with alpha included, so a half-transparent source
            // stays half-transparent; a new brush is made on every call.
            var convertColor = new System.Windows.Media.Color();
            convertColor.R = color.R;
            convertColor.G = color.G;
            convertColor.B = color.B;
            convertColor.A = color.A;
            return new SolidColorBrush(convertColor);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
