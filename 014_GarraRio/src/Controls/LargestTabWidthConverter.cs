/*
 * Finds the widest tab header so a layout can size itself to it; only one-way binding is
 * supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls;
internal sealed class LargestTabWidthConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        const double extraPadding = 2;
        const double defaultMinWidth = 0;

        // Any value that is not a tab collection yields 0 + 2 = 2.
        if (value is not ItemCollection tabItems)
        {
            return defaultMinWidth + extraPadding;
        }

        // Appending 0 keeps Max from throwing when there are no tabs and never lets the result go
        // below zero; widths 80 and 120 yield 120.
        var headerWidths = tabItems.OfType<OptionsPanelTabItem>().Select(tab => tab.ActualWidth)
            .Concat([defaultMinWidth]);

        return headerWidths.Max();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
}
