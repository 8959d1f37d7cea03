/*
 * Turns a bool into a resize cursor for a one-way binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToCursorSizeDirectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool, null included, gets the plain arrow.
            if(value is not bool vertical)
                return Cursors.Arrow;
            // true gives the left-right cursor and false gives the up-down one.
            return vertical ? Cursors.SizeWE : Cursors.SizeNS;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new InvalidOperationException(); }
    }
}
