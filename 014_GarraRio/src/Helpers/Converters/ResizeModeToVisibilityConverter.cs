using System;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// Converter that produces a <see cref="Visibility"/> value for a given <see cref="ResizeMode"/> value, determining whether it should be visible or not.
/// </summary>
internal sealed class ResizeModeToVisibilityConverter : IValueConverter
{
    /// <summary>
    /// Convert from <see cref="ResizeMode"/> to <see cref="Visibility"/>.
    /// </summary>
    /// <param name="value">The value that will be converted into visibility.</param>
    /// <param name="targetType">Unused.</param>
    /// <param name="parameter">Unused.</param>
    /// <param name="culture">Unused.</param>
    /// <returns><see cref="Visibility.Collapsed"/> if the argument is equal to <see cref="ResizeMode.NoResize"/> or is not a <see cref="ResizeMode"/>, <see cref="Visibility.Visible"/> otherwise.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        => value is ResizeMode resize ? ((resize != ResizeMode.NoResize) ? Visibility.Visible : Visibility.Collapsed) : Visibility.Collapsed;

    /// <summary>
    /// Convert back from <see cref="Visibility"/> to <see cref="ResizeMode"/>.
    /// </summary>
    /// <param name="value">Unused.</param>
    /// <param name="targetType">Unused.</param>
    /// <param name="parameter">Unused.</param>
    /// <param name="culture">Unused.</param>
    /// <returns>Nothing, should throw an exception.</returns>
    /// <exception cref="NotImplementedException">Always thrown.</exception>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
}
