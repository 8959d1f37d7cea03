/*
 * Selects one of two dropdown styles from the application resources, using a nullable bool.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToStyleForHighlightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Style highlightingStyle = (Style)Application.Current.Resources["FlaggedDropDownStyle"];

            // Null keeps the flagged style, and so does false; only true swaps in the highlighted
            // style.
            if (value == null) return highlightingStyle;

            // Both styles are read from Application.Current on every call, so both keys must exist
            // at application scope.
            if ((bool)value) highlightingStyle = (Style)Application.Current.Resources["HighlightedDropDownStyle"];

            return highlightingStyle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
