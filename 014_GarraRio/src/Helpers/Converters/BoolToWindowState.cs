/*
 * Two-way mapping between a bool and a window's maximized state.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToWindowState : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // true maximizes; false, null or a non-bool gives Normal.
            return (value as bool?).GetValueOrDefault() ? WindowState.Maximized : WindowState.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Minimized or any non-WindowState value maps to null rather than to a bool.
            return (value as WindowState?) switch
            {
                WindowState.Maximized => true,
                WindowState.Normal => false,
                _ => null
            };
        }
    }
}
