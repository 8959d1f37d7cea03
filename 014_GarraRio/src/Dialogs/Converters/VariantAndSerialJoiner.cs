/*
 * A multi-value converter that joins exactly two bound values into one string separated by a
 * space.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace GarraRio.Wpf.Dialogs.Converters;

    internal sealed class VariantAndSerialJoiner : IMultiValueConverter
    {

        public object Convert(object[]? values, Type? targetType, object? parameter, CultureInfo? culture)
        {
            // Any other count, or a null array, returns null. For example, "A" and 42 give "A 42",
            // and a null element formats as empty text, so "A" with null gives "A ".
            if (values?.Length == 2)
            {
                // The arguments are capacity hints: one literal character and two formatted
                // values.
                DefaultInterpolatedStringHandler outBuilder = new(1, 2);

                outBuilder.AppendFormatted(values[0]);
                outBuilder.AppendLiteral(" ");
                outBuilder.AppendFormatted(values[1]);

                return outBuilder.ToStringAndClear();
            }

            return null;
        }

        public object[] ConvertBack(object? value, Type[]? targetTypes, object? parameter, CultureInfo? culture)
        {
            throw new NotImplementedException();
        }
    }
