namespace GarraRio.Wpf.ChannelOptions
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    ///   Value converter that converts a button index into an integer value
    ///   that can be used to populate the values in a combobox.
    /// </summary>
    internal sealed class IndexConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-integer value becomes index zero.
            return (value as int?).GetValueOrDefault();
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This converter is one-way; writing back through it throws.
            throw new InvalidOperationException();
        }
    }
}
