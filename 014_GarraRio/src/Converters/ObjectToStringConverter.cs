/*
 * Gives a one-way binding that passes null through unchanged and turns any other value into its
 * ToString() text.
 */
using System;
using System.Windows.Data;

namespace Converters
{
    internal sealed class ObjectToStringConverter : IValueConverter
    {
        /// <summary>
        /// A null source yields null rather than an empty string, so bindings with a
        /// TargetNullValue or fallback still see a missing value.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (value is null)
            {
                return null;
            }

            return value.ToString();
        }

        /// <summary>
        /// Throws, so the converter works only in one-way bindings.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
