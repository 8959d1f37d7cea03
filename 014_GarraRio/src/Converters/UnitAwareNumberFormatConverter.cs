using System;
using System.Globalization;
using System.Windows.Data;

using Velbebex.Common.Types.Engineering;
using Velbebex.Services.Engineering.NumberFormat;

namespace Converters
{
    /// <summary>
    /// Formats a single <see cref="EngineeringNumber"/> for display. Values that are not
    /// in seconds use SI decimal places when enabled; everything else uses significant
    /// figures. The converter parameter, if given, is prepended to the result.
    /// </summary>
    internal sealed class UnitAwareNumberFormatConverter : IMultiValueConverter
    {
        private readonly INumberFormatSignificantFigures _significantFigures;
        private readonly INumberFormatSiDecimalPlaces _siDecimalPlaces;
        private readonly Func<bool> _useSiDecimalPlaces;

        public UnitAwareNumberFormatConverter(
            INumberFormatSignificantFigures significantFigures,
            INumberFormatSiDecimalPlaces siDecimalPlaces,
            Func<bool> useSiDecimalPlaces)
        {
            _significantFigures = significantFigures;
            _siDecimalPlaces = siDecimalPlaces;
            _useSiDecimalPlaces = useSiDecimalPlaces;
        }

        /// <inheritdoc />
        public object? Convert(object[]? values, Type targetType, object? parameter, CultureInfo culture)
        {
            // Only a single bound value is accepted; any other count, or no values at all, yields
            // null.
            if (values == null || values.Length != 1)
            {
                return null;
            }

            var number = values[0] as EngineeringNumber;
            string text;
            // A null number has no unit, so it counts as not in seconds. The flag delegate is
            // called only for non-second units, on every conversion, so a change shows at the next
            // binding update.
            if (!object.Equals(number?.Unit, EngineeringUnit.Seconds) && _useSiDecimalPlaces())
            {
                text = _siDecimalPlaces.GetFormattedCalculatorValueAndUnit(number);
            }
            else
            {
                text = _significantFigures.GetFormattedTextBoxString(number);
            }

            // A null parameter adds nothing, so the text comes back without a prefix.
            return parameter?.ToString() + text;
        }

        /// <inheritdoc />
        public object[]? ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
