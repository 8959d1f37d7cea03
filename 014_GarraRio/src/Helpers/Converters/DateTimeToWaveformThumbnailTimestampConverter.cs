/*
 * Formats a DateTime as short waveform timestamp text through
 * DateTimeToWaveformTimestampStringConverter.ConvertToShortFormat. Any other value, null included,
 * yields an empty string, which leaves the thumbnail label blank.
 */
using Velbebex.Services.WaveformNavigator;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class DateTimeToWaveformThumbnailTimestampConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string timestamp = string.Empty;
            if (value is DateTime)
            {
                var date = (DateTime) value;
                timestamp = DateTimeToWaveformTimestampStringConverter.ConvertToShortFormat(date);
            }
            
            return timestamp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
