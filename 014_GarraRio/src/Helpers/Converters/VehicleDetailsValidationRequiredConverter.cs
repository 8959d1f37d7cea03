/*
 * Appends a localized "required" marker to a vehicle-detail label when the field named by the
 * converter parameter is in a bound collection. The marker string is resolved once, through the
 * IoC container, when the type is first initialised.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Resources;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class VehicleDetailsValidationRequiredConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values is null)
            {
                return null;
            }
            else if (values.Length == 0)
            {
                return null;
            }

            // A first value that is null or not a string gives null, as do a null or empty array.
            if ((values[0] is string) is false)
            {
                return null;
            }

            var text = (values[0] as string) ?? string.Empty;

            // Only exactly two values are checked against the collection; any other count returns
            // the label unchanged.
            if (values.Length == 2)
            {
                if (values[1] is ObservableCollection<string> standards)
                {
                    // Contains uses the parameter as the key, so each binding names its own field
                    // through ConverterParameter.
                    if (standards.Contains(parameter as string))
                    {
                        text += RequiredString;
                    }
                }
            }

            return text;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("You can only read from VehicleDetails.");
        }

        /// <summary>
        /// This field must stay declared above RequiredString. Static initialisers run in textual
        /// order, so reversing them would call GetString on a null localizer and make the type fail
        /// to initialise.
        /// </summary>
        private static readonly Localizer StringLocalizer = VelbebexIoC.Default.Resolve<Localizer>(StringKeys.Resources);
        private static readonly string RequiredString = StringLocalizer.GetString(LocalizedStringKeys.Required);
    }
}
