using System.Collections.Generic;
using System.Linq;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System.Drawing;

namespace BrivaVik.Controls;

/// <summary>
/// Interface for a channel shown on a SignalView control.
/// </summary>
public interface ISignalViewChannel
{
	/// <summary>
	/// Gets or sets the text allocated to a channel.
	/// </summary>
	string Text { get; set; }

	/// <summary>
	/// Gets or sets the pen with which the signal should be drawn.
	/// </summary>
	Pen Pen { get; set; }

	/// <summary>
	/// Gets or sets the drawing method to use when drawing the signal.
	/// </summary>
	DrawingMethods DrawingMethod { get; set; }

	/// <summary>
	/// True if the range for the x-axis should adapt to the range of the signal.
	/// </summary>
	bool AutoScale { get; set; }

	/// <summary>
	/// True if the range for the channel should differ from the range of the base signal.
	/// </summary>
	bool SeparateRangeX { get; set; }

	/// <summary>
	/// True if the range for the x-axis should adapt to the range of the signal.
	/// </summary>
	bool AutoScaleX { get; set; }

	/// <summary>
	/// Signal range along the x-axis.
	/// </summary>
	RangeD RangeX { get; set; }

	/// <summary>
	/// True if the range for the y-axis should differ from the range of the base signal.
	/// </summary>
	bool SeparateRangeY { get; set; }

	/// <summary>
	/// True if the range for the y-axis should adapt to the range of the signal.
	/// </summary>
	bool AutoScaleY { get; set; }

	/// <summary>
	/// Signal range along the y-axis.
	/// </summary>
	RangeD RangeY { get; set; }

	/// <summary>
	/// Y-Axis index.
	/// </summary>
	int AxisYIndex { get; set; }

	/// <summary>
	/// Channel visibility.
	/// </summary>
	bool Visible { get; set; }

	/// <summary>
	/// Gets or sets the signal shown.
	/// </summary>
	Signal? Signal { get; set; }

	/// <summary>
	/// Collection of markers on this channel.
	/// </summary>
	IList<Marker> Marker { get; }
}
