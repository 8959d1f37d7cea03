/*
 * Maps a trigger type to visibility, showing the element for any TriggerType except None.
 */
using Velbebex.Interfaces.Triggers;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class TriggerTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-TriggerType value collapses the element rather than throwing.
            if (value is not TriggerType type)
            {
                return Visibility.Collapsed;
            }

            return type == TriggerType.None ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
