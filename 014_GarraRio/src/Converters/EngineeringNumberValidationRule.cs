/*
 * Checks typed text by asking EngineeringParser whether it parses as an engineering number, using
 * the unit of the EngineeringNumber currently held by BoundSource; the parsed value itself is
 * discarded.
 */
using System.Globalization;
using System.Windows.Controls;
using Velbebex.Common.Types.Engineering;
using Velbebex.Services.Engineering;

namespace Converters
{
    //------------------------------------------------------------------------------------------

    internal sealed class EngineeringNumberValidationRule : ValidationRule
    {
        private BindableValue boundSource;

        public BindableValue BoundSource
        {
            private get
            {
                return boundSource;
            }
            set
            {
                boundSource = value;
            }
        }

        //--------------------------------------------------------------------------------------

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A missing BoundSource, or a Value that is not an EngineeringNumber, leaves the unit
            // passed to the parser as null.
            var boundNumber = BoundSource?.Value as EngineeringNumber;
            bool isValid = EngineeringParser.TryParseString(value as string, boundNumber?.Unit, out EngineeringNumber _);
            // No error content is supplied.
            return new ValidationResult(isValid, null);
        }
    }
}
