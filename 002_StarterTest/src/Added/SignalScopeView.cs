using System.Drawing;
using System.Windows.Forms;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace StarterTest
{
	/// <summary>The starter test's scope view: 010's <see cref="SignalView"/> showing each signal in a channel of its own, on its own y axis.</summary>
	public class SignalScopeView : SignalView
	{
		private int channelIndex;

		/// <summary>Chooses the channel that <see cref="SetRange"/> acts on.</summary>
		public void SetChannelIndex(int index)
		{
			channelIndex = index;
		}

		public void SetLayouts(ChannelLayouts layout)
		{
			ChannelLayout = layout;
		}

		/// <summary>Sets the y range of the chosen channel; null scales it to its signal.</summary>
		public void SetRange(RangeD range)
		{
			ISignalViewChannel chosen = Channel[channelIndex];
			chosen.AutoScaleY = range == null;
			if (range != null)
			{
				chosen.RangeY = range;
			}
		}

		/// <summary>Shows the signals, one channel and y axis each, scaled to fit.</summary>
		public void ConfigureChannels(params SignalF[] signals)
		{
			while (AxesY.Count < signals.Length)
			{
				AxesY.Add(true, LeftRightAlignment.Left, Font, ForeColor, ContentAlignment.MiddleLeft);
			}

			ChannelCount = signals.Length;
			for (int i = 0; i < signals.Length; i++)
			{
				Channel[i].Signal = signals[i];
				Channel[i].AxisYIndex = i;
				Channel[i].Visible = true;
			}

			AutoScale = true;
			Invalidate();
		}
	}
}
