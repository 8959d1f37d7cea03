/*
 * WPF value converter that hands each bound value to
 * MeasurementsLocalisations.LozengeStyleToImageIdConverter and returns its result; ConvertBack
 * throws, so it suits only one-way bindings.
 */
using Velbebex.Helpers.Measurements;
using System.Globalization;
using System.Windows.Data;


namespace GarraRio.Wpf.Measurements;

internal sealed class LozengeStyleToImageIdConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return MeasurementsLocalisations.LozengeStyleToImageIdConverter(value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
