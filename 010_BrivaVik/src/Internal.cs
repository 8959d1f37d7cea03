/*
 * Internal value types for axis tick and layout data; both constructors store the result of
 * calling Clone on the range they are given.
 */
using System;
using System.Drawing;
using System.Text;
using BrivaVik.Ranges;

#region -- Structures --
internal struct TickNumberCache {
	public RangeD Range;
	public int Index;
	public double[] Values;

	public TickNumberCache(RangeD range, int index, double[] values) {
		Range = range.Clone();
		Values = values;
		Index = index;
	}
}

internal struct AxisLayout {
	public Rectangle Bounds;
	public RangeD Range;
	public Size Size;
	public AxisTick[] Items;

	public AxisLayout(Rectangle bounds, RangeD range) {
		Bounds = bounds;
		Size = Size.Empty;
		// Items stays null and Size empty until a caller fills them in.
		Items = null;
		Range = range.Clone();
	}
}

internal struct AxisTick {
	public double Weight;
	public string Label;
	public Size Offset;
	public int Major;
	public int Minor;

	/// <summary>
	/// Formats as "(Major,Minor):Label;", so Major 2, Minor 1 and Label "5" give "(2,1):5;".
	/// </summary>
	public override string ToString() {
		StringBuilder builder = new StringBuilder();
		builder.Append('(');
		builder.Append(Major);
		builder.Append(',');
		builder.Append(Minor);
		builder.Append("):");
		builder.Append(Label);
		builder.Append(';');
		return builder.ToString();
	}
}
#endregion // -- Structures --
