/*
 * Shows one channel's summary in the designer-built labels, copying each text field and hiding the
 * orientation label when the summary says not to display it.
 */
using System.Windows.Forms;

using NoiseVibrationHarshness.DataTypes;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls;

public partial class ChannelInfoItem : UserControl
{
	public ChannelInfoItem()
	{
		InitializeComponent();
	}

	internal void ShowChannelSummary(ChannelSummary summary)
	{
		labelInfo.Text = summary.ChannelInfo;
		labelOrientation.Visible = summary.DisplayOrientation;
		labelOrientation.Text = summary.Orientation;
		labelLocation.Text = summary.Location;
		labelNotes.Width = 116;
		labelNotes.Text = summary.Notes;
	}
}
