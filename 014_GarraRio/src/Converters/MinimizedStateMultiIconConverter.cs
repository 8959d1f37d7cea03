/*
 * Turns a boolean from a multi-binding's values into one of two StringTable strings; converting
 * back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Converters
{
    internal sealed class MinimizedStateMultiIconConverter : IMultiValueConverter
    {
        public object Convert(object[] a, Type b, object c, CultureInfo d)
        {
            // A count mismatch returns an empty string rather than either table entry.
            if (a.Length != ValueTable.GetInt(3)) return "";
            // A non-bool entry picks the same string as false.
            return a[ValueTable.GetInt(4)] is bool && (bool)a[ValueTable.GetInt(4)] ? StringTable.GetString(52263) : StringTable.GetString(54172);
        }

        public object[] ConvertBack(object a, Type[] b, object c, CultureInfo d) => throw new NotSupportedException();
    }
}
