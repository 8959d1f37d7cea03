/*
 * Shows an element only when two bound engineering numbers differ.
 */
using Velbebex.Common.Types.Engineering;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class ChangedValueToHiddenConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than exactly two values hides it.
            if (values == null || values.Length != 2) return Visibility.Hidden;

            var to = values[0] as EngineeringNumber;
            var from = values[1] as EngineeringNumber;

            // A missing or non-number value on either side also hides it; equality goes through
            // from.Equals(to), so that method's notion of equal decides visibility.
            if (to == null || from == null || from.Equals(to)) return Visibility.Hidden;

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
