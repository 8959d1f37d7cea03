/*
 * Chains two converters. Converter1 turns the bound values into one intermediate value, and
 * Converter2 converts that value with the same target type, parameter and culture. Both properties
 * must be set before the binding evaluates, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ComposingConverter : IMultiValueConverter
    {
        public IMultiValueConverter Converter1 { get; set; }

        public IValueConverter Converter2 { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object intermediate = Converter1.Convert(values, targetType, parameter, culture);

            return Converter2.Convert(intermediate, targetType, parameter, culture);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
