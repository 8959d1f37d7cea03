/*
 * Returns the bound value unchanged. ConvertBack throws NotImplementedException, with its message
 * looked up from StringTable, so the binding must stay one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Converters
{
    internal sealed class PassThroughConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException(StringTable.GetString(54001));
        }
    }
}
