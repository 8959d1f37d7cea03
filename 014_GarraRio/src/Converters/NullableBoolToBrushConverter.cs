/*
 * Maps a nullable boolean to one of two StringTable strings, and also carries a settable brush
 * property; converting back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Converters
{
    internal sealed class NullableBoolToBrushConverter : IValueConverter
    {
        public SolidColorBrush ForegroundBrush
        {
            get => this.foregroundBrush;
            set => this.foregroundBrush = value;
        }
        private SolidColorBrush foregroundBrush;
        /// <summary>
        /// Null or any non-bool value becomes false through the ?? default, so only true picks the
        /// second string.
        /// </summary>
        public object Convert(object a, Type b, object c, CultureInfo d) => (a as bool? ?? false) == false ? StringTable.GetString(52428) : StringTable.GetString(52471);
        public object ConvertBack(object a, Type b, object c, CultureInfo d) => throw new NotSupportedException();
    }
}
