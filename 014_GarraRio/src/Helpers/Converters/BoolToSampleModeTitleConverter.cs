/*
 * Chooses one of two fixed English titles for the sample mode from a bool.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToSampleModeTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true yields "Waveform Samples"; false, null or any other type falls
            // through to "Persist Data".
            if (value != null && value is bool && (bool)value) return "Waveform Samples";
            return "Persist Data";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
    }
}
