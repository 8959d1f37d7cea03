/*
 * Formats a float RPM value as a graph label, using one format below a table threshold and another
 * at or above it, then appends a suffix; non-floats and values outside an open table range show a
 * fixed string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Converters;
namespace GarraRio.Wpf.Graph;
internal sealed class RpmLabelConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (!(value is float num))
		{
			return StringTable.GetString(51760);
		}
		if (!(num > ValueTable.GetFloat(0)) || !(num < ValueTable.GetFloat(4)))
		{
			return StringTable.GetString(51760);
		}
		string result = (!(num < ValueTable.GetFloat(5))) ? num.ToString(StringTable.GetString(51844)) : num.ToString(StringTable.GetString(52055));
		return result + StringTable.GetString(52153);
	}
	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new InvalidOperationException();
	}
}
