/*
 * Maps a PanelPosition to a HorizontalAlignment, Left to Left and Right to Right. Converting back
 * is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velbebex.Services.Layouts;

namespace GarraRio.Wpf.MainView.Converters;

internal sealed class PanelPositionToHorizontalAlignmentConverter : IValueConverter
{
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is PanelPosition position)
        {
            // Any other PanelPosition throws ArgumentOutOfRangeException here, unlike a value that
            // is not a PanelPosition at all.
            return position switch
            {
                PanelPosition.Left  => HorizontalAlignment.Left,
                PanelPosition.Right => HorizontalAlignment.Right,
                _                   => throw new ArgumentOutOfRangeException()
            };
        }

        // UnsetValue tells WPF the converter produced no value, so the target property uses its
        // fallback or default value.
        return DependencyProperty.UnsetValue;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }

    #endregion
}
