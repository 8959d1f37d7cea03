using BrivaVik.Ranges;
using System.Drawing;

namespace BrivaVik.Controls;

/// <summary>
/// Interface for a signal visualization canvas.
/// Responsible for transforming points and ranges between the coordinate systems of the signal and the canvas.
/// </summary>
public interface IMarkerCanvas
{
	/// <summary>
	/// Gets the range (in the coordinate system of the signal) of the x-axis on this canvas.
	/// </summary>
	RangeD RangeX { get; }

	/// <summary>
	/// Gets the range (in the coordinate system of the signal) of the y-axis on this canvas.
	/// </summary>
	RangeD RangeY { get; }

	/// <summary>
	/// Gets the bounding rectangle (in the coordinate system of the canvas) of this canvas.
	/// </summary>
	Rectangle DisplayRectangle { get; }

	/// <summary>
	/// Transfers a point in the coordinate system of the signal to the corresponding point in the coordinate system of this canvas.
	/// </summary>
	/// <param name="p"></param>
	/// <returns></returns>
	Point SignalToScreen(PointD p);

	/// <summary>
	/// Transfers a rectangle in the coordinate system of the signal to the corresponding rectangle in the coordinate system of this canvas.
	/// </summary>
	/// <param name="rangeX"></param>
	/// <param name="rangeY"></param>
	/// <returns></returns>
	Rectangle SignalToScreen(RangeD rangeX, RangeD rangeY);

	/// <summary>
	/// Transfers an x-value in the coordinate system of the signal to the corresponding x-value in the coordinate system of this canvas.
	/// </summary>
	/// <param name="x"></param>
	/// <returns></returns>
	int SignalToScreenX(double x);

	/// <summary>
	/// Transfers a range along the x-axis in the coordinate system of the signal to the corresponding range in the coordinate system of this canvas.
	/// </summary>
	/// <param name="rangeX"></param>
	/// <returns></returns>
	RangeI SignalToScreenX(RangeD rangeX);

	/// <summary>
	/// Transfers a y-value in the coordinate system of the signal to the corresponding y-value in the coordinate system of this canvas.
	/// </summary>
	/// <param name="y"></param>
	/// <returns></returns>
	int SignalToScreenY(double y);

	/// <summary>
	/// Transfers a range along the y-axis in the coordinate system of the signal to the corresponding range in the coordinate system of this canvas.
	/// </summary>
	/// <param name="rangeY"></param>
	/// <returns></returns>
	RangeI SignalToScreenY(RangeD rangeY);

	/// <summary>
	/// Returns the point in the signal&#39;s coordinate system corresponding to the given point in the coordinate system of this canvas.
	/// </summary>
	/// <param name="p"></param>
	/// <returns></returns>
	PointD ScreenToSignal(Point p);

	/// <summary>
	/// Returns the x-value in the signal&#39;s coordinate system corresponding to the given x-value in the coordinate system of this canvas.
	/// </summary>
	/// <param name="x"></param>
	/// <returns></returns>
	double ScreenToSignalX(int x);

	/// <summary>
	/// Returns the range along the x-axis in the signal&#39;s coordinate system corresponding to the given range in the coordinate system of this canvas.
	/// </summary>
	/// <param name="rangeX"></param>
	/// <returns></returns>
	RangeD ScreenToSignalX(RangeI rangeX);

	/// <summary>
	/// Returns the y-value in the signal&#39;s coordinate system corresponding to the given y-value in the coordinate system of this canvas.
	/// </summary>
	/// <param name="y"></param>
	/// <returns></returns>
	double ScreenToSignalY(int y);

	/// <summary>
	/// Returns the range along the y-axis in the signal&#39;s coordinate system corresponding to the given range in the coordinate system of this canvas.
	/// </summary>
	/// <param name="rangeY"></param>
	/// <returns></returns>
	RangeD ScreenToSignalY(RangeI rangeY);
}
