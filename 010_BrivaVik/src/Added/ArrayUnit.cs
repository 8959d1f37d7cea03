using BrivaVik.Ranges;

namespace BrivaVik
{
	/// <summary>The values a short sample can take, one histogram bin each.</summary>
	internal static class ArrayUnit
	{
		public static readonly RangeI All = new RangeI(short.MinValue, short.MaxValue + 1);
	}

	/// <summary>Number formats of the signal controls.</summary>
	internal static class SignalsControls
	{
		public const string intFormat = "0.###";
	}
}
