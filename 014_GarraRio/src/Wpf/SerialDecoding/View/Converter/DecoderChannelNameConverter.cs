namespace GarraRio.Wpf.SerialDecoding.Converter
{
    using Velbebex.GarraRio.Reactive.DataSources;
    using System;
    using System.Globalization;
    using System.Windows.Data;
    /// <summary>
    /// Converter to Determine the channel name based on the input.
    /// </summary>
    internal sealed class DecoderChannelNameConverter : IValueConverter
    {
        /// <summary>
        /// Converts the values.
        /// </summary>
        /// <param name="value">The value to perform the conversion on.</param>
        /// <param name="targetType">The target type of the conversion.</param>
        /// <param name="parameter">The parameters to the conversion.</param>
        /// <param name="culture">The culture to use for conversion.</param>
        /// <returns>The converted values.</returns>
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            // An option set shows as "CH " followed by the current name option value, so a name of
            // 2 shows as "CH 2".
            if (value is IDataSourceOptionsSet option)
            {
                return "CH " + option.NameOption.CurrentValue;
            }
            // Null and every other type show the fixed text "Unsupported", which is not localized.
            return "Unsupported";
        }

        /// <summary>
        /// Converts the values back.
        /// </summary>
        /// <param name="value">The value to perform the conversion back on.</param>
        /// <param name="targetType">The target type to convert to.</param>
        /// <param name="parameter">The parameters to the conversion.</param>
        /// <param name="culture">The culture to use for conversion.</param>
        /// <returns>The converted values.</returns>
        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
