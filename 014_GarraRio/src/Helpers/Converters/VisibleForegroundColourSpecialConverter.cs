/*
 * Chooses a foreground brush for a background brush like the plain contrast converter, but lets
 * the binding supply brush pairs that override the choice. values[0] is the background; values[1]
 * and values[2] form the first original/replacement pair, values[3] and values[4] the next, and so
 * on. A background whose string form matches an original returns its replacement; otherwise the
 * brightness rule picks black or white.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace GarraRio.Wpf.Helpers.Converters;

internal sealed class VisibleForegroundColourSpecialConverter : IMultiValueConverter
{
    public object Convert(
        object[] values,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        if (values[0] is not SolidColorBrush mainValue)
            return new SolidColorBrush(Colors.Black);

        var specialColours = new Dictionary<string, SolidColorBrush>();

        // Only complete pairs are read: with six values the loop visits i=1 and i=3, and the
        // unpaired sixth value is skipped.
        for (var i = 1; values.Length > i + 1; i += 2)
        {
            // A pair in which either side is not a SolidColorBrush is ignored.
            if (values[i] is not SolidColorBrush originalColour) continue;
            if (values[i + 1] is not SolidColorBrush replaceColour) continue;

            // Keys are the brush's string form, so two pairs with the same original colour make
            // Add throw ArgumentException.
            specialColours.Add(originalColour.ToString(), replaceColour);
        }

        var originalColourValue = mainValue.ToString();
        var isValueInDictionary = specialColours.ContainsKey(originalColourValue);

        if (isValueInDictionary) return specialColours[originalColourValue];

        // Same threshold as the plain contrast converter: weighted brightness above 186 gives
        // black, otherwise white.
        return mainValue.Color.R * 0.299 + mainValue.Color.G * 0.587 + mainValue.Color.B * 0.114 > 186
            ? new SolidColorBrush(Colors.Black)
            : new SolidColorBrush(Colors.White);
    }

    public object[] ConvertBack(
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture) => throw new NotImplementedException();
}
