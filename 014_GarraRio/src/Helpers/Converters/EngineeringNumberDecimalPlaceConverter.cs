using System;
using System.Globalization;
using System.Windows.Data;

using Velbebex.Common.Types.Engineering;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Take an <see cref="EngineeringNumber"/> and convert it to the specified decimal
    /// places. Take that string and prepend the sign to it. Provide a flag to not
    /// zero-pad the number, which provides a natural formatter.
    /// </summary>
    internal sealed class EngineeringNumberDecimalPlaceConverter
        : IValueConverter
    {
        /// <inheritdoc />
        public object? Convert(object? value, Type _, object? parameter, CultureInfo __)
        {
            // The parameter must parse as a whole number of decimal places, e.g. "2". A missing or
            // non-numeric parameter, or a value that is not an EngineeringNumber, yields null.
            if (value is not EngineeringNumber en
                || parameter is null || !int.TryParse(parameter.ToString(), out var fixedDigits))
            {
                return null;
            }

            // Units are left off and zero padding is disabled, as in the summary's natural
            // formatting.
            var numberString = en.ToString(fixedDigits, includeUnits: false, zeroPad: false);
            return Labels.DifferenceSign + numberString;
        }

        /// <inheritdoc />
        public object? ConvertBack(object? _, Type __, object? ___, CultureInfo ____)
        {
            return null;
        }
    }
}
