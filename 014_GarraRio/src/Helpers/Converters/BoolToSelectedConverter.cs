/*
 * Passes a bool through to a selection binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToSelectedConverter : IValueConverter
    {

        /// <summary>
        /// The as-cast to bool? turns null or any non-bool value into false, so the target always
        /// receives a bool.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) { return (value as bool?).GetValueOrDefault(); }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
