/*
 * Maps a bound boolean to one of two StringTable strings; converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Converters;

namespace GarraRio.Wpf.Helpers.PopupService
{
    internal sealed class PinnedStateToIconResourceIdConverter : IValueConverter
    {
        /// <summary>
        /// Non-bool input, null included, picks the same string as true; only false picks the
        /// second.
        /// </summary>
        public object Convert(Object a, Type b, Object c, CultureInfo d) => !(a is bool) || (bool)a ? StringTable.GetString(54096) : StringTable.GetString(54113);
        public object ConvertBack(Object a, Type b, Object c, CultureInfo d) => throw new NotSupportedException();
    }
}
