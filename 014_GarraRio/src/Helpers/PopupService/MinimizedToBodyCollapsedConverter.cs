/*
 * Converts a boolean to a Visibility taken from ValueTable, and a Visibility back to a boolean.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Converters;

namespace GarraRio.Wpf.Helpers.PopupService
{
    internal sealed class MinimizedToBodyCollapsedConverter : IValueConverter
    {
        /// <summary>
        /// Only a boxed true picks the first value; false, null or other types get the second.
        /// </summary>
        public object Convert(System.Object a, Type b, System.Object c, CultureInfo d) => a is bool && (bool)a ? (Visibility)ValueTable.GetInt(3) : (Visibility)ValueTable.GetInt(1);
        /// <summary>
        /// Back conversion is true when the Visibility's numeric value is greater than a ValueTable
        /// entry; any other input yields a bool from that same entry.
        /// </summary>
        public object ConvertBack(System.Object a, Type b, System.Object c, CultureInfo d) => a is Visibility visibility ? (uint)visibility > (uint)ValueTable.GetInt(1) : ValueTable.GetInt(1) != 0;
    }
}
