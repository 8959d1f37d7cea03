/*
 * Turns a serial decoder name into an image resource ID for one-way XAML bindings; converting back
 * throws.
 */
using Velbebex.Helpers.SerialDecoding;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.SerialDecoding.Converter;

internal sealed class SerialDecoderNameToImageResourceIdConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A value that is not a string, including null, gets the fixed "Unavailable_48" ID and
        // skips the lookup.
        return value is string s
            ? SerialDecodingLocalisations.GetImageResourceID(s)
            : "Unavailable_48";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
