/*
 * Picks one of two drawing colors in a multi-binding: the first value is a bool flag, and the
 * second value is returned when it is true, the third when it is false.
 */
using Velbebex.Common.Types.Drawing;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Converters
{
	internal sealed class ChooseColorConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.Length < 3)
				throw new ArgumentException(StringTable.GetString(53288));
			// All three slots are type-checked before the choice, so a non-color in the unpicked
			// slot still throws; values after the third are ignored.
			if (values[0] is not bool useFirst || values[1] is not Color first || values[2] is not Color second)
				throw new ArgumentException(StringTable.GetString(53288));
			return useFirst ? first : second;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { throw new NotImplementedException(); }
	}
}
