/*
 * Shows content when the bound value is any ViewModelBase, subclasses included, and collapses it
 * for null or any other value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Velbebex.MVVM.Base;

namespace GarraRio.Wpf.Helpers.Converters;

internal sealed class ViewModelToVisibilityConverter : IValueConverter
{
    public object Convert(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture)
    {
        return value is ViewModelBase ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Converting back does not throw; it returns null.
    /// </summary>
    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) => null;
}
