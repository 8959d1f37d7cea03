/*
 * Maps a bound boolean to one of two StringTable strings; converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Converters;

namespace GarraRio.Wpf.Helpers.PopupService
{
    internal sealed class MinimizedStateToIconResourceIdConverter : IValueConverter
    {
        /// <summary>
        /// Anything other than a boxed true, null included, gives the second string.
        /// </summary>
        public object Convert(Object a, Type b, Object c, CultureInfo d) => a is bool && (bool)a ? StringTable.GetString(54215) : StringTable.GetString(54022);
        public object ConvertBack(Object a, Type b, Object c, CultureInfo d) => throw new NotSupportedException();
    }
}
