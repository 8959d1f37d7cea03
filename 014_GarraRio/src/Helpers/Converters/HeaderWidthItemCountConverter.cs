using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Divides a header width by an item count to give the width of each item.
    /// </summary>
    sealed class HeaderWidthItemCountConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length != 2)
            {
                return 0;
            }

            // "as double?" only unboxes an actual double, so an int width gives 0. Example: width
            // 300 with 4 items gives 75.
            var width = values[0] as double?;
            var count = values[1] as int?;
            // A zero item count returns 0 instead of dividing by zero.
            if (width is null || count is not { } c || c == 0)
            {
                return 0;
            }

            return width / c;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
