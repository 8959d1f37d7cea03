/*
 * Turns a multi-binding into a bool that is true only when its first two bound values are equal
 * strings.
 */
using System;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class StringComparisonToBoolConverter : IMultiValueConverter
    {
        /// <summary>
        /// Any further values after the first two are ignored.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string? result = null;
            // A null array, fewer than two values, or a non-string in either of the first two
            // slots all fall through to false instead of throwing.
            if ((values is null) == false)
            {
                if (values.Length >= 2)
                {
                    result = values[0] as string;
                    if (!(result is null))
                    {
                        if (values[1] is string comparisonValue)
                        {
                            // string.Equals(string) compares ordinally and case-sensitively, so
                            // "Abc" and "abc" give false.
                            return result.Equals(comparisonValue);
                        }
                    }
                }
            }
            return false;
        }

        public object?[]? ConvertBack(object? value, Type[]? targetType, object? parameter, System.Globalization.CultureInfo? culture)
        {
            throw new NotImplementedException();
        }
    }
}
