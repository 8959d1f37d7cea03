namespace GarraRio.Wpf.SerialDecoding.Converter
{
	using System;
    using System.Globalization;
    using System.Windows;
	using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    /// <summary>
    /// Converts a column header to whether it belongs to a column that is not displayed.
    /// </summary>
    internal sealed class IsBonusColumnConverter : IValueConverter
    {
        /// <summary>
        /// Converts a column header to whether its column is not displayed.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The conversion parameters.</param>
        /// <param name="culture">The culture to use for conversions.</param>
        /// <returns>Whether the column is not displayed.</returns>
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Null or any value that is not a column header counts as not displayed.
            if (value is not DataGridColumnHeader header)
            {
                return true;
            }
            // Only a display index of -1 marks the column as not displayed; every other index,
            // including 0, counts as shown.
            return (header.DisplayIndex == -1);
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
