using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts the specific label/heading strings to-be-displayed in the extended vehicle
    /// details tab to add a '*' to the end of the string if one or more of the associated
    /// criteria's controls are in an invalid state.
    /// </summary>
    sealed class ExtendedVehicleDetailsValidationRequiredConverter : IMultiValueConverter
    {
        /// <summary>
        /// This method will be called when the binding engine is dependency property
        /// that is being targeted by a <see cref="MultiBinding" />.
        /// </summary>
        /// <param name="values">
        /// The collection of values that the source bindings in the
        /// <see cref="MultiBinding" /> produce. The value
        /// <see cref="DependencyProperty.UnsetValue" />
        /// indicates that the source could not provide a value.
        /// </param>
        /// <param name="targetType">
        /// The type of the binding target property.
        /// </param>
        /// <param name="parameter">
        /// The converter parameter to use.
        /// </param>
        /// <param name="culture">
        /// The culture to use in the converter.
        /// </param>
        /// <returns>
        /// A converted value.
        /// If the method returns null, the valid null value is used.
        /// A return value of
        /// <see cref="DependencyProperty.UnsetValue" />
        /// indicates that the converter did not produce a value, and that the
        /// binding will use the <see cref="BindingBase.FallbackValue" /> if it is available, otherwise
        /// it will use the default value.
        /// A return value of <see cref="Binding.DoNothing" />
        /// indicates that the binding does not transfer the value or use the <see cref="BindingBase.FallbackValue" />
        /// or the default value.
        /// </returns>
        public object? Convert(
            object[]? values,
            Type targetType,
            object? parameter,
            CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                return null;
            }

            // The first value must be a string label. Anything else yields null rather than text,
            // including an unset binding value.
            if (values[0] is not string)
            {
                return null;
            }

            var text = values[0] as string;
            if (string.IsNullOrEmpty(text))
            {
                text = string.Empty;
            }

            var doesExpectErrorStringOverride = false;
            // The override flag is read only when exactly three values are bound. With two or four
            // values, or a third value that is not a bool, the suffix rule runs as if the flag
            // were false.
            if (values.Length == 3)
            {
                if (values[2] is bool)
                {
                    doesExpectErrorStringOverride = (bool)values[2];
                }
            }

            // The parameter is matched by exact string equality against the header list, and a
            // non-string parameter is looked up as null. The override flag being true always
            // suppresses the suffix.
            if (!doesExpectErrorStringOverride && _ColumnHeadersThatCanExpectValidationError.Contains(parameter as string))
            {
                // Suffix is read from the localizer once, when the type is first initialised. A
                // language change after that is not reflected. The static fields rely on
                // declaration order: Localiser must be declared above Suffix, or it is still null
                // when Suffix is built.
                text += Suffix;
            }

            return text;
        }

        /// <summary>
        /// This method is not supported.
        /// </summary>
        public object[]? ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack is not supported");
        }

        /// <summary>
        /// The localizer used to look up the suffix string.
        /// </summary>
        private static readonly Localizer Localiser = VelbebexIoC.Default.Resolve<Localizer>(
            Constants.Types.Localizer);

        /// <summary>
        /// The "suffix" string to append to the end of the display string in question's
        /// title.
        /// </summary>
        private static readonly string Suffix = Localiser.GetString(Constants.ExtendedVehicleDetailsExpressionSuffix);

        /// <summary>
        /// The set of string(s) that returns the set of title string value(s) that requires
        /// the validation indicator suffix values.
        /// </summary>
        private static readonly ObservableCollection<string> _ColumnHeadersThatCanExpectValidationError =
            new ObservableCollection<string>
            {
                Constants.ExtendedVehicleDetailsWheelBaseColumn,
                Constants.ExtendedVehicleDetailsCarColumn,
                Constants.ExtendedVehicleDetailsDriverColumn,
                Constants.ExtendedVehicleDetailsPedalColumn,
                Constants.ExtendedVehicleDetailsTyreComponentPressureColumn,
                Constants.ExtendedVehicleDetailsPsiColumn,
                Constants.ExtendedVehicleDetailsTyreSurfaceTemperatureColumn,
                Constants.ExtendedVehicleDetailsCelsiusColumn
            };
    }
}
