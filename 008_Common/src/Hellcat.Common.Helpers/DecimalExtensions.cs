/*
 * Turns the current culture's group separator into its decimal separator, either for one typed key
 * or across a whole string.
 */
using System;
using System.Globalization;

namespace Hellcat.Common.Helpers
{
	public static class DecimalHelper
	{
		public static void ChangeGroupSeparatorToDecimalSeparator(System.Windows.Forms.KeyPressEventArgs e)
		{
			// Only the first character of each separator is compared and written back.
			if (e.KeyChar.Equals(NumberFormatInfo.CurrentInfo.NumberGroupSeparator[0]))
				e.KeyChar = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0];
		}

		public static string ReplaceGroupSeparatorWithDecimalSeparator(this string str)
		{
			return str.Replace(NumberFormatInfo.CurrentInfo.NumberGroupSeparator, NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
		}
	}
}
