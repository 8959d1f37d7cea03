/*
 * Shows a Timestamp as text via ConvertToString for waveform thumbnails, one-way only.
 */
using Velbebex.Common.Types.DalDefinitions;
using Velbebex.Common.ExtensionMethods;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using Velbebex.Common;
using Velbebex.Common.Types;
using Velbebex.Services.Definitions;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class TimestampToWaveformThumbnailTimestampConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both a non-Timestamp value and a null result from ConvertToString give an empty
            // string, so the target never receives null.
            return value is Timestamp timestamp ? timestamp.ConvertToString() ?? string.Empty : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
