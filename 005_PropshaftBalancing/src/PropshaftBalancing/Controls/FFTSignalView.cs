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
			return (SignalF)(object)((SignalView)this).Channel[0].Signal;
		}
		set
		{
			((SignalView)this).AutoScaleX = true;
			((SignalView)this).Channel[0].Signal = (Signal)value;
			autoScaleNow();
			((SignalView)this).AutoScale = true;
		}
	}

	public FFTSignalView()
	{
		((SignalView)this).AxesY.Add(visible: true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleLeft);
		((SignalView)this).MouseMode = MouseModes.MeasureDistance;
		((SignalView)this).Channel[0].Visible = true;
		((SignalView)this).Channel[0].AxisYIndex = 0;
		((SignalView)this).ChannelCount = 1;
		((Control)this).Text = Resources.FftViewTitle;
		((SignalView)this).Channel[0].Pen.Color = Color.Blue;
		((SignalView)this).AxesY.Add(visible: true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, ContentAlignment.MiddleRight);
		((SignalView)this).MouseZooming = ScrollBars.Both;
		((SignalView)this).AutoScale = true;
		((SignalView)this).AutoScaleX = true;
	}
}
