/*
 * Two converters that turn one bool flag into opposite Visibility values, so the main view and the
 * compact view can bind to the same flag and only one of them shows at a time.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Graph;

/// <summary>
/// Main view (multiple channels, Mini overview, Zoom overview)Visibility
/// </summary>
sealed internal class MainVisibilityConverter : IValueConverter
{
    public object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        // A null or non-bool value counts as false, so the main view collapses unless the flag is
        // exactly true.
        return value is bool isMain && isMain ? Visibility.Visible : Visibility.Collapsed;
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        return value is Visibility { } visibility and (Visibility.Hidden or Visibility.Collapsed);
    }
}

/// <summary>
/// Compact view visibility
/// </summary>
sealed internal class CompactVisibilityConverter : IValueConverter
{
    public object Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        // A null or non-bool value leaves the compact view visible; only a true flag collapses it.
        return value is bool { } isMain && isMain ? Visibility.Collapsed : Visibility.Visible;
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        return value is Visibility.Hidden or Visibility.Collapsed;
    }
}
