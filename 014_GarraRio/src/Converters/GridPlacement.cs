namespace Converters;

/// <summary>
///     A helper struct for laying out a grid (vertically or horizontally) and finding where an item sits within it.
/// </summary>
internal struct GridPlacement
{
	/// <summary>The column of the grid this item should appear on.</summary>
	private readonly int _column;

	/// <summary>The row of the grid this item should appear on.</summary>
	private readonly int _row;

	/// <summary>True if this item is located in the first column of the grid.</summary>
	public bool IsFirstColumn;

	/// <summary>True if this item is located in the first row of the grid.</summary>
	public bool IsFirstRow;

	/// <summary>True if this item is the last one along its row.</summary>
	public bool IsLastColumn;

	/// <summary>True if this item is the last one down its column.</summary>
	public bool IsLastRow;

	/// <summary>The column of the grid this item should appear on.</summary>
	public readonly int Column => _column;

	/// <summary>The row of the grid this item should appear on.</summary>
	public readonly int Row => _row;

	/// <summary>Works out the placement of an item within the grid</summary>
	/// <param name="anIndex">The index of the item</param>
	/// <param name="aCount">The number of items in the grid</param>
	/// <param name="aColumnCount">The number of items along the layout direction</param>
	/// <param name="aHorizontalLayout">True if the items are laid out row by row</param>
	public GridPlacement(int anIndex, int aCount, int aColumnCount = 3, bool aHorizontalLayout = true)
	{
		// aColumnCount must not be zero, or the division and modulo below throw
		// DivideByZeroException.
		int lastColumn = default(int);
		int lastRow = default(int);
		// Horizontal layout fills a row before moving down, and vertical layout swaps the roles.
		// For index 7 with aColumnCount 3, horizontal gives column 1, row 2, and vertical gives
		// column 2, row 1.
		int column = ((!aHorizontalLayout) ? (anIndex / aColumnCount) : (anIndex % aColumnCount));
		_column = column;
		int row = ((!aHorizontalLayout) ? (anIndex % aColumnCount) : (anIndex / aColumnCount));
		_row = row;
		int rowCount = ((!aHorizontalLayout) ? aColumnCount : ((aCount - ValueTable.GetInt(4)) / aColumnCount + ValueTable.GetInt(4)));
		int columnCount = ((!aHorizontalLayout) ? ((aCount - ValueTable.GetInt(4)) / aColumnCount + ValueTable.GetInt(4)) : aColumnCount);
		lastColumn = columnCount - ValueTable.GetInt(4);
		IsFirstColumn = Column == ValueTable.GetInt(1);
		lastRow = rowCount - ValueTable.GetInt(4);
		bool isLastColumn;
		if (Column == lastColumn)
		{
			isLastColumn = ValueTable.GetInt(4) != 0;
		}
		else if (aCount % aColumnCount != 0 && (aHorizontalLayout ? (Row == lastRow) : (Column == lastColumn - ValueTable.GetInt(4))))
		{
			isLastColumn = aHorizontalLayout ? (Column == aCount % columnCount - ValueTable.GetInt(4)) : (Row > aCount % rowCount - ValueTable.GetInt(4));
		}
		else
		{
			isLastColumn = ValueTable.GetInt(1) != 0;
		}
		IsLastColumn = isLastColumn;
		IsFirstRow = Row == ValueTable.GetInt(1);
		bool isLastRow;
		if (Row == lastRow)
		{
			isLastRow = ValueTable.GetInt(4) != 0;
		}
		else if (aCount % aColumnCount != 0 && (aHorizontalLayout ? (Row == lastRow - ValueTable.GetInt(4)) : (Column == lastColumn)))
		{
			isLastRow = aHorizontalLayout ? (Column > aCount % columnCount - ValueTable.GetInt(4)) : (Row == aCount % rowCount - ValueTable.GetInt(4));
		}
		else
		{
			isLastRow = ValueTable.GetInt(1) != 0;
		}
		IsLastRow = isLastRow;
	}
}
