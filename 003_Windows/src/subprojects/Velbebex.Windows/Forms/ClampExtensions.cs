namespace Velbebex.Windows.Forms
{
	/// <summary>The clamp helpers that <see cref="ColorExtensions" /> calls.</summary>
	internal static class ClampExtensions
	{
		public static double Clamp(this double value, double minimum, double maximum)
		{
			return value < minimum ? minimum : value > maximum ? maximum : value;
		}

		public static int Clamp(this int value, int minimum, int maximum)
		{
			return value < minimum ? minimum : value > maximum ? maximum : value;
		}

		public static int ClampToMaximum(this int value, int maximum)
		{
			return value > maximum ? maximum : value;
		}
	}
}
