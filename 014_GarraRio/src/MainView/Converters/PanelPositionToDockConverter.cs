/*
 * Maps a PanelPosition to the WPF Dock value through a static lookup table that covers only Left
 * and Right. Converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Velbebex.Services.Layouts;

namespace GarraRio.Wpf.MainView.Converters;

internal sealed class PanelPositionToDockConverter : IValueConverter
{
    #region IValueConverter Members

    public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is PanelPosition position)
        {
            // Values that are not a PanelPosition, and positions missing from the table, fall
            // through to null instead of throwing.
            if (_dictionary.ContainsKey(position))
            {
                return _dictionary[position];
            }
        }

        return null;
    }

    public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }

    #endregion

    #region Methods

    /// <summary>
    /// The table is shared by all instances, and a new PanelPosition member needs an entry here to
    /// get a Dock.
    /// </summary>
    private static readonly Dictionary<PanelPosition, Dock> _dictionary = new()
    {
        { PanelPosition.Left, Dock.Left },
        { PanelPosition.Right, Dock.Right }
    };

    #endregion
}
