/*
 * Builds the control from markup, then sets the label key after InitializeComponent, which creates
 * the named element.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class ReferenceWaveformToolbarView : UserControl
{
    public ReferenceWaveformToolbarView()
    {
        InitializeComponent();
        ReferenceWaveform.LabelResourceId = "k_button_reference_waveform_tips_subtitle";
    }
}
