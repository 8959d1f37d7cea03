/*
 * Turns a bound instrument value into a pack URI for its PNG in the Resources/Images folder of
 * another assembly. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Instruments;

internal sealed class InstrumentToImageIdConverter : IValueConverter
{
#region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value is formatted with ToString, so a value Drum gives …/Images/Drum.png.
        return $"/Velbebex.ViewModels.GarraRio;component/Resources/Images/{value}.png";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }

#endregion
}
