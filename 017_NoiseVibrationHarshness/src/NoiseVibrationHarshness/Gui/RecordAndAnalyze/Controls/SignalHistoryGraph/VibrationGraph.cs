/*
 * Draws a bar chart of vibration data in which bars sharing a group key sit side by side in one
 * horizontal slot, and each bar is scaled against either the accelerometer or the microphone Y
 * axis. OnDataChanged rebuilds one caption label per group, and PaintBars then recomputes every
 * bar rectangle and stores it in BarRectangles. The mouse handlers hit-test against those
 * rectangles and labels to show a tooltip. Pressing on an axis and dragging vertically rescales
 * that axis through AdjustOffset, and subscribers are told when a drag moves, starts (false) and
 * finishes (true).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;
using NoiseVibrationHarshness.Vibrations;
using TorleLia.SimpleControls;
using Velbebex.Windows.Forms;
using Velbebex.Windows.Forms.Cursors;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using NoiseVibrationHarshness;
using Axis = BrivaVik.Controls.Axis;

internal sealed class VibrationBarGraph : BarGraphView<Vibration>
{
	private readonly VibrationCustomToolTip _vibrationCustomToolTip;

	/// <summary>
	/// True from a mouse press on either Y axis until the matching button is released; while true,
	/// vertical mouse movement rescales an axis.
	/// </summary>
	private bool _dragged;

	/// <summary>
	/// Last mouse position seen during a drag, so each move handles only the change since the
	/// previous event.
	/// </summary>
	private Point _mouseMoveStart;

	private RangeD _yScaleAccel;

	private RangeD _yScaleMic;

	/// <summary>
	/// Chosen at mouse down: true means the drag rescales the microphone axis, false the
	/// accelerometer axis.
	/// </summary>
	private bool _micChanged;

	private bool _disposed;

	private EventHandler _dragMoved;

	private EventHandler<BoolValueEventArgs> _dragFinished;

	private Color _barColor;

	/// <summary>
	/// Both axis ranges start from the same bounds, and both axes show their unit with a prefix.
	/// </summary>
	public VibrationBarGraph()
	{
		_vibrationCustomToolTip = new VibrationCustomToolTip();
		_yScaleAccel = new RangeD(ConstantProvider.itk(1), ConstantProvider.itk(27));
		_yScaleMic = new RangeD(ConstantProvider.itk(1), ConstantProvider.itk(27));
		SetBarColor(Color.LightGreen);
		MicAxisY.UsePrefix = (AccelAxisY.UsePrefix = true);
		base.MinimumAxisWidth = ConstantProvider.ith(175);
	}

	/// <summary>
	/// Lock-free subscribe: if another thread changed the field between the read and the exchange,
	/// CompareExchange returns a different delegate and the loop retries with it.
	/// </summary>
	public void AddDragMoved(EventHandler handler)
	{
		EventHandler eventHandler;
		EventHandler eventHandler2 = _dragMoved;
		do
		{
			eventHandler = eventHandler2;
			EventHandler value = (EventHandler)Delegate.Combine(eventHandler, handler);
			eventHandler2 = Interlocked.CompareExchange(ref _dragMoved, value, eventHandler);
		}
		while ((object)eventHandler2 != eventHandler);
	}

	public void RemoveDragMoved(EventHandler handler)
	{
		EventHandler eventHandler;
		EventHandler eventHandler2 = _dragMoved;
		do
		{
			eventHandler = eventHandler2;
			EventHandler value = (EventHandler)Delegate.Remove(eventHandler, handler);
			eventHandler2 = Interlocked.CompareExchange(ref _dragMoved, value, eventHandler);
		}
		while ((object)eventHandler2 != eventHandler);
	}

	public void AddDragFinished(EventHandler<BoolValueEventArgs> handler)
	{
		EventHandler<BoolValueEventArgs> eventHandler;
		EventHandler<BoolValueEventArgs> eventHandler2 = _dragFinished;
		do
		{
			eventHandler = eventHandler2;
			EventHandler<BoolValueEventArgs> value = (EventHandler<BoolValueEventArgs>)Delegate.Combine(eventHandler, handler);
			eventHandler2 = Interlocked.CompareExchange(ref _dragFinished, value, eventHandler);
		}
		while ((object)eventHandler2 != eventHandler);
	}

	public void RemoveDragFinished(EventHandler<BoolValueEventArgs> handler)
	{
		EventHandler<BoolValueEventArgs> eventHandler;
		EventHandler<BoolValueEventArgs> eventHandler2 = _dragFinished;
		do
		{
			eventHandler = eventHandler2;
			EventHandler<BoolValueEventArgs> value = (EventHandler<BoolValueEventArgs>)Delegate.Remove(eventHandler, handler);
			eventHandler2 = Interlocked.CompareExchange(ref _dragFinished, value, eventHandler);
		}
		while ((object)eventHandler2 != eventHandler);
	}

	public RangeD GetAccelRange()
	{
		return _yScaleAccel;
	}

	public void SetAccelRange(RangeD accel)
	{
		SetYScale(accel, tachoGraphY: false);
	}

	public RangeD GetMicRange()
	{
		return _yScaleMic;
	}

	public void SetMicRange(RangeD mic)
	{
		SetYScale(mic, tachoGraphY: true);
	}

	public Color GetBarColor()
	{
		return _barColor;
	}

	public void SetBarColor(Color barColor)
	{
		_barColor = barColor;
	}

	/// <summary>
	/// Regroups Data by Group on every call; groups come out in the order their keys first appear,
	/// and that index decides each group's horizontal slot.
	/// </summary>
	private IList<IGrouping<int, BarGraphData<Vibration>>> GroupedData()
	{
		List<IGrouping<int, BarGraphData<Vibration>>> list = new List<IGrouping<int, BarGraphData<Vibration>>>();
		list.AddRange(base.Data.GroupBy((BarGraphData<Vibration> data) => data.Group));
		return list;
	}

	protected override void Dispose(bool disposing)
	{
		// The flag keeps a second Dispose call from disposing the tooltip again, while
		// base.Dispose still runs every time.
		if (!_disposed)
		{
			if (disposing)
			{
				_vibrationCustomToolTip?.Dispose();
			}
			_disposed = true;
		}
		base.Dispose(disposing);
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		// Hovering over a label or bar shows the help cursor and skips drag handling, so a drag
		// pauses while the pointer crosses a bar.
		if (base.DataLabels.Any((SimpleLabelEx<Vibration> label) => label.ClientRectangle.Contains(e.Location)) || base.BarRectangles.Any((KeyValuePair<BarGraphData<Vibration>, Rectangle> node) => node.Value.Contains(e.Location)))
		{
			base.Cursor = Cursors.Help;
		}
		else
		{
			if (_dragged)
			{
				// Example: a move from y=100 to y=104 gives 4, which AdjustOffset uses to rescale
				// the chosen axis; resetting the start point below keeps the next delta
				// incremental.
				int num = e.Y - _mouseMoveStart.Y;
				if (num != 0)
				{
					AdjustOffset(num);
					_dragMoved?.Invoke(this, EventArgs.Empty);
				}
				_mouseMoveStart = new Point(e.X, e.Y);
			}
			base.Cursor = Cursors.Default;
		}
		base.OnMouseMove(e);
	}

	protected override void OnMouseUp(MouseEventArgs e)
	{
		// Releasing the drag button ends any drag and raises the finished event with true, even if
		// no drag was under way.
		if ((int)e.Button == ConstantProvider.ith(420))
		{
			_dragged = false;
			_dragFinished?.Invoke(this, new BoolValueEventArgs(true));
		}
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		Func<SimpleLabelEx<Vibration>, bool> predicate = (SimpleLabelEx<Vibration> label) => label.ClientRectangle.Contains(e.Location);
		Func<KeyValuePair<BarGraphData<Vibration>, Rectangle>, bool> predicate2 = (KeyValuePair<BarGraphData<Vibration>, Rectangle> node) => node.Value.Contains(e.Location);
		_vibrationCustomToolTip.Hide();
		if ((int)e.Button != ConstantProvider.ith(420))
		{
			return;
		}
		// Label Tag holds the group's first Vibration, set in OnDataChanged.
		Vibration vibration = base.DataLabels.Where(predicate).Select((SimpleLabelEx<Vibration> label) => label.Tag).FirstOrDefault();
		// With no bar under the pointer, this returns the default pair, whose Key is null.
		KeyValuePair<BarGraphData<Vibration>, Rectangle> keyValuePair = base.BarRectangles.SingleOrDefault(predicate2);
		if (keyValuePair.Key != null)
		{
			_vibrationCustomToolTip.Hide();
			Point position = Cursor.Position;
			Point point = PointToScreen(keyValuePair.Value.Location);
			// The tooltip is anchored at the bar's left edge, shifted right by a fraction of its
			// width, at the cursor's current height.
			point.Offset(keyValuePair.Value.Width / ConstantProvider.ith(5), 0);
			Point location = new Point(point.X, position.Y);
			BarGraphData<Vibration> key = keyValuePair.Key;
			_vibrationCustomToolTip.Show(location, key, (key.IsMicrophone ? base.MicAxisY : base.AccelAxisY).Unit.ToString(key.Value));
		}
		else if (vibration != null)
		{
			_vibrationCustomToolTip.Hide();
			_vibrationCustomToolTip.Show(vibration, this, Cursor.Position, true);
		}
		else
		{
			// Only a press inside an axis area starts a drag; the finished event with false tells
			// subscribers that a drag has begun.
			bool flag = new Rectangle(base.AccelAxisY.Location, base.AccelAxisY.Size).Contains(e.Location);
			bool flag2 = new Rectangle(base.MicAxisY.Location, base.MicAxisY.Size).Contains(e.Location);
			if (flag || flag2)
			{
				Cursor.Current = VelbebexCursors.HandClosed;
				_micChanged = flag2;
				_mouseMoveStart = new Point(e.X, e.Y);
				_dragged = true;
				_dragFinished?.Invoke(this, new BoolValueEventArgs(false));
			}
			_vibrationCustomToolTip.Hide();
		}
		base.OnMouseDown(e);
	}

	protected override void PaintGrid(PaintEventArgs e, Rectangle contentRect)
	{
		for (int i = 0; i < ConstantProvider.ith(12); i++)
		{
			Pen pen = Pens.Black;
			// Lines are spaced evenly, starting at the bottom edge and moving up by equal
			// fractions of the height.
			int num = contentRect.Bottom - i * contentRect.Height / ConstantProvider.ith(12);
			e.Graphics.DrawLine(pen, contentRect.Left, num, contentRect.Right, num);
		}
	}

	protected override void PaintKeys(PaintEventArgs e)
	{
		// The legend uses only the first group, drawing one filled circle per bar above the axis
		// it belongs to. Accelerometer and microphone circles advance separately, so each row
		// lines up along its own axis.
		if (GroupedData().Any())
		{
			Graphics graphics = e.Graphics;
			IGrouping<int, BarGraphData<Vibration>> grouping = GroupedData().First();
			int num = 0;
			int num2 = 0;
			foreach (BarGraphData<Vibration> item in grouping)
			{
				using SolidBrush solidBrush = new SolidBrush(item.IsMathResult ? (item.IsMicrophone ? GetBarColor().LinearInterpolate(Color.Black, ConstantProvider.itk(27)) : GetBarColor()) : item.Color);
				if (!item.IsMicrophone)
				{
					Graphics graphics2 = graphics;
					SolidBrush solidBrush2 = solidBrush;
					Point location = base.AccelAxisY.Location;
					int num3 = location.X + num;
					location = base.AccelAxisY.Location;
					graphics2.FillEllipse(solidBrush2, new Rectangle(num3, location.Y - ConstantProvider.ith(47), ConstantProvider.ith(47), ConstantProvider.ith(47)));
					num += ConstantProvider.ith(47);
				}
				else
				{
					Graphics graphics3 = graphics;
					SolidBrush solidBrush3 = solidBrush;
					Point location = base.MicAxisY.Location;
					int num4 = location.X + num2;
					location = base.MicAxisY.Location;
					graphics3.FillEllipse(solidBrush3, new Rectangle(num4, location.Y - ConstantProvider.ith(47), ConstantProvider.ith(47), ConstantProvider.ith(47)));
					num2 += ConstantProvider.ith(47);
				}
			}
		}
	}

	protected override void PaintBars(PaintEventArgs e, Rectangle contentRect)
	{
		// Cleared first so that hit-testing in the mouse handlers always matches the latest paint.
		base.BarRectangles.Clear();
		if (base.Data.Count == 0)
		{
			return;
		}
		int count = GroupedData().Count;
		// Each group gets an equal slot; e.g. a width of 600 with 3 groups gives 200 px per slot.
		float num = (float)contentRect.Width / (float)count;
		foreach (Couple<int, List<BarGraphData<Vibration>>> item in GroupedData().Select((IGrouping<int, BarGraphData<Vibration>> data, int index) => new Couple<int, List<BarGraphData<Vibration>>>(index, data.ToList())))
		{
			// Bar width is a fixed share of the slot divided among the bars in that group.
			int num3 = (int)(num * ConstantProvider.itk(36)) / item.GetSecond().Count;
			int num4 = (int)(ConstantProvider.itk(84) * num);
			SizeF sizeF = MeasureBarTextMax(e.Graphics, base.DataCaptionFont);
			// The value text is drawn only if the widest caption fits inside the bar, less a small
			// margin.
			bool showValueText = sizeF.Width < (float)(num3 - ConstantProvider.ith(5));
			int num5 = (int)(num * (float)item.GetFirst()) + num4;
			for (int i = 0; i < item.GetSecond().Count; i++)
			{
				BarGraphData<Vibration> barGraphData = item.GetSecond()[i];
				// Math-result bars use the configured colour, darkened toward black for microphone
				// data; other bars keep their own colour.
				Color barColor = (barGraphData.IsMathResult ? (barGraphData.IsMicrophone ? GetBarColor().LinearInterpolate(Color.Black, ConstantProvider.itk(27)) : GetBarColor()) : barGraphData.Color);
				if (double.IsNaN(barGraphData.Value))
				{
					// A NaN bar is skipped but still uses its index, so it leaves an empty gap in
					// the row.
					continue;
				}
				// Bars in a group sit side by side with a 1 px gap.
				int num6 = contentRect.Left + num5 + (num3 + 1) * i;
				Axis axisY = (barGraphData.IsMicrophone ? base.MicAxisY : base.AccelAxisY);
				// Maps the value onto the axis range; e.g. value 5, Low 0, Length 10, Bottom 200,
				// Height 200 gives 200 - 5*200/10 = 100.
				int num7 = (int)Math.Round((double)contentRect.Bottom - (barGraphData.Value - axisY.Range.Low) * (double)contentRect.Height / axisY.Range.Length);
				// Clamps the top edge to the control so off-scale values draw as full-height bars.
				if (num7 < 0)
				{
					num7 = 0;
				}
				else if (num7 > contentRect.Bottom)
				{
					num7 = contentRect.Bottom;
				}
				// If ValueWidth reaches the constant threshold, the bar takes the full bar width;
				// otherwise the width is scaled by ValueWidth.
				Rectangle rectangle = ((barGraphData.ValueWidth >= ConstantProvider.itk(0) && !double.IsNaN(barGraphData.Value)) ? new Rectangle(num6, num7, num3, contentRect.Bottom - num7) : new Rectangle(num6, num7, num6 + (int)Math.Round((double)num3 * barGraphData.ValueWidth) - num6, contentRect.Bottom - num7));
				base.BarRectangles.Add(barGraphData, rectangle);
				PaintBar(e, barGraphData.Value, barColor, rectangle, showValueText, base.DataCaptionFont, barGraphData.IsMicrophone);
				// Keeps an open tooltip's magnitude in step with the repainted values.
				if (_vibrationCustomToolTip.Visible)
				{
					_vibrationCustomToolTip.UpdateMagnitude(barGraphData, axisY.Unit.ToString(barGraphData.Value));
				}
			}
		}
	}

	protected override void OnDataChanged(object sender, EventArgs e)
	{
		try
		{
			// Layout stays suspended while labels are swapped, and finally restores it even if
			// building a label throws.
			base.LayoutSuspended = true;
			if (base.DataLabels != null && base.DataLabels.Length != 0)
			{
				SimpleLabelEx<Vibration>[] dataLabels = base.DataLabels;
				foreach (SimpleLabelEx<Vibration> label in dataLabels)
				{
					base.SimpleControls.Remove(label);
				}
			}
			// One label per group, captioned from the group's first item; its Tag is what
			// OnMouseDown shows in the tooltip.
			base.DataLabels = new SimpleLabelEx<Vibration>[GroupedData().Count];
			for (int j = 0; j < base.DataLabels.Length; j++)
			{
				string text = (base.DisplaySimpleTitles ? GroupedData()[j].First().SmallCaption : GroupedData()[j].First().Caption);
				base.DataLabels[j] = new SimpleLabelEx<Vibration>(this, text, Font)
				{
					Tag = GroupedData()[j].First().Tag,
					TextAlign = (ContentAlignment)ConstantProvider.ith(5)
				};
			}
		}
		finally
		{
			base.LayoutSuspended = false;
		}
		Invalidate();
	}

	private void SetYScale(RangeD value, bool tachoGraphY)
	{
		// tachoGraphY true selects the microphone axis; the local copy and the base axis range are
		// set together so the getters match what is drawn.
		if (!tachoGraphY)
		{
			_yScaleAccel = value;
			base.AccelRangeY = value;
		}
		else
		{
			base.MicRangeY = value;
			_yScaleMic = value;
		}
	}

	private void AdjustOffset(int y)
	{
		// Works on a new RangeD built from the axis chosen at mouse down, then writes it back
		// through the matching setter.
		RangeD rangeD = new RangeD(_micChanged ? GetMicRange() : GetAccelRange());
		double num = y / ConstantProvider.itk(21);
		// Dragging down scales the range length by a factor derived from the delta. Dragging up
		// scales High instead, never going below the unit's FFT low threshold, and the new High is
		// used only if it exceeds a second constant.
		if (y > 0)
		{
			rangeD.Length *= ConstantProvider.itk(0) + num;
		}
		else
		{
			double high = Math.Max(rangeD.High * (ConstantProvider.itk(0) + num), GraphScales.GetFftGraphLowThreshold(_micChanged ? base.MicAxisY.Unit : base.AccelAxisY.Unit));
			rangeD.High = ((high > ConstantProvider.itk(1)) ? high : rangeD.High);
		}
		if (_micChanged)
		{
			SetMicRange(rangeD);
		}
		else
		{
			SetAccelRange(rangeD);
		}
	}
}
