/*
 * Specializes SignalView to plot one spectrum on channel 0 in blue, with left and right Y axes,
 * distance measurement and zooming on both axes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PropshaftBalancing.Properties;
using BrivaVik.Controls;
using BrivaVik.Signals;

namespace PropshaftBalancing.Controls;

public class FFTSignalView : SignalView
{
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public SignalF FFTSignal
	{
		get
		{
			// The cast throws InvalidCastException if channel 0 holds a signal that is not a
			// SignalF.
			return (SignalF)(object)this.Channel[0].Signal;
		}
		set
		{
			// Turns on X autoscaling before assigning the signal, then rescales right away so the
			// new spectrum fits at once.
			this.AutoScaleX = true;
			this.Channel[0].Signal = value;
			autoScaleNow();
			this.AutoScale = true;
		}
	}

	public FFTSignalView()
	{
		this.AxesY.Add(visible: true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleLeft);
		this.MouseMode = MouseModes.MeasureDistance;
		this.Channel[0].Visible = true;
		this.Channel[0].AxisYIndex = 0;
		this.ChannelCount = 1;
		this.Text = Resources.FftViewTitle;
		this.Channel[0].Pen.Color = Color.Blue;
		// Channel 0 uses axis 0, the left one; no channel is bound to this right axis here.
		this.AxesY.Add(visible: true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, ContentAlignment.MiddleRight);
		this.MouseZooming = ScrollBars.Both;
		this.AutoScale = true;
		this.AutoScaleX = true;
	}
}
