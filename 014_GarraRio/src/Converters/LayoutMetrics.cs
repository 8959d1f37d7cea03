namespace Converters
{
	/// <summary>
	/// Size limits, spacing and padding of a layout element
	/// </summary>
	internal struct LayoutMetrics
	{
		/// <summary>
		/// In a default instance every field is zero, including MaxWidth and MaxHeight.
		/// </summary>
		public int Width;
		public int Height;
		public int MinWidth;
		public int MinHeight;
		public int MaxWidth;
		public int MaxHeight;
		public int Spacing;
		public int PaddingLeft;
		public int PaddingTop;
		public int PaddingRight;
		public int PaddingBottom;
	}
}
