/*
 * Converts a "name:id" string for display by replacing the part after the colon with a localized
 * measurement name from the "Measurements" resources. Strings with more or fewer than one colon
 * pass through unchanged, non-strings become empty, and converting back is not supported.
 */
using GarraRio.Wpf.Controls;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter
{
	internal sealed class FilterItemNameSeparatorLocalizer : System.Windows.Data.IValueConverter
	{
		protected static readonly Localizer Resources = VelbebexIoC.Default.Resolve<Localizer>("Measurements");

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var str = value as string;
			if (str == null)
				return "";

			var tokens = str.Split(':', StringSplitOptions.None);

			// For example, "a:b:c" yields three tokens and is rejoined as it was.
			if (tokens.Length != 2) return string.Join(":", tokens);

			// "Speed:5" becomes "Speed:" plus whatever string the key "Measurement_ID5" resolves
			// to.
			tokens[1] = Resources.GetObject("Measurement_ID" + tokens[1]) as string;

			return string.Join(":", tokens);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
