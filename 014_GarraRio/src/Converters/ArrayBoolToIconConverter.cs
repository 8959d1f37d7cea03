/*
 * Picks one of two StringTable strings from a boolean in a multi-binding's value array; converting
 * back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Converters
{
    internal sealed class ArrayBoolToIconConverter : IMultiValueConverter
    {
        /// <summary>
        /// A wrong array length, a non-bool entry or false all give the first string; only true
        /// gives the second.
        /// </summary>
        public object Convert(object[] a, Type b, object c, CultureInfo d) => a.Length != ValueTable.GetInt(3) || !(a[ValueTable.GetInt(4)] is bool) ? StringTable.GetString(56093) : (bool)a[ValueTable.GetInt(4)] == false ? StringTable.GetString(56093) : StringTable.GetString(56252);
        public object[] ConvertBack(object a, Type[] b, object c, CultureInfo d) => throw new NotSupportedException();
    }
}
