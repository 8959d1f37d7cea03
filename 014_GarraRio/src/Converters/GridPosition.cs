namespace Converters
{
	/// <summary>
	/// Cell position within a grid
	/// </summary>
	internal struct GridPosition
	{
		/// <summary>
		/// Mutable struct: changing a copy leaves the original unchanged. A default instance is
		/// column 0, row 0.
		/// </summary>
		public int Column;
		public int Row;
	}
}
