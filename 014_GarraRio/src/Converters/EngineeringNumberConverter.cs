/*
 * WPF binding converter that turns an EngineeringNumber into localized display text. Values that
 * are not EngineeringNumber pass through unchanged, and when the converter parameter is not a
 * Localizer the raw numeric value is returned instead.
 */
namespace Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Velbebex.Common.Types.Engineering;
    using Velbebex.Helpers.Extensions.Engineering;
    using Velbebex.MVVM.Resources;
    sealed class EngineeringNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is EngineeringNumber number))
            {
                return value;
            }
            if (!(parameter is Localizer localizer))
            {
                return number.Value;
            }
            // The resource key is built from the number and an integer read from ValueTable, and
            // the Localizer then resolves that key.
            var container_resource = number.ToResourceString(ValueTable.GetInt(5));
            return localizer.GetObject(container_resource).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; converting back throws.
            throw new NotImplementedException();
        }
    }
}
