/*
 * Turns an origin point into a Thickness so that a bound element is offset by the point's X on the
 * left and Y on the top. The right and bottom margins use a fixed ValueTable value.
 */
namespace GarraRio.Wpf.Dialogs.Printing
{
    internal sealed class OriginPointToMargin : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null binding value yields a uniform Thickness from GetDouble(2). Any non-null
            // value must be a boxed PointF, or the cast below throws InvalidCastException.
            if (value == null)
            {
                return new System.Windows.Thickness(global::Converters.ValueTable.GetDouble(2), global::Converters.ValueTable.GetDouble(2), global::Converters.ValueTable.GetDouble(2), global::Converters.ValueTable.GetDouble(2));
            }

            Velbebex.Common.Types.Drawing.PointF point = (Velbebex.Common.Types.Drawing.PointF)value;
            return new System.Windows.Thickness(point.X, point.Y, global::Converters.ValueTable.GetDouble(2), global::Converters.ValueTable.GetDouble(2));
        }

        /// <summary>
        /// Only one-way conversion is supported, so a two-way binding on this converter throws when
        /// the target is written back.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
