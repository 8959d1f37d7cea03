/*
 * Turns a bound instrument value into a title key string of the form
 * VELBEBEX_INSTRUMENTS_<value>_TITLE. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Instruments;

internal sealed class InstrumentToTitleIdConverter : IValueConverter
{
#region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A null value gives VELBEBEX_INSTRUMENTS__TITLE.
        return $"VELBEBEX_INSTRUMENTS_{value}_TITLE";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }

#endregion
}
