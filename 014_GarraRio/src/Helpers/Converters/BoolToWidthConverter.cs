using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
	internal sealed partial class BoolToWidthConverter : IMultiValueConverter
	{
		/// <summary>The width (the second value, or the parameter) when the first value is true, else 0.</summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Only a boxed true gives a width. Null, an empty array or any other first value gives
			// 0.
			if (values == null || values.Length == 0 || values[0] is not true) return 0d;
			// A double in the second slot wins over the parameter.
			if (values.Length > 1 && values[1] is double width) return width;
			// The parameter is parsed with the invariant culture, so "120.5" reads the same in
			// every locale. Unparsable text gives NaN, which WPF treats as Auto for Width.
			return double.TryParse(parameter?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var fixedWidth) ? fixedWidth : double.NaN;
		}

public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
	}
}
