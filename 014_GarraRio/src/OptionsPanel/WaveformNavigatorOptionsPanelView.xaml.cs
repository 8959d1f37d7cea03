/*
 * Waveform navigator options panel; passes false to the base and loads XAML.
 */
namespace GarraRio.Wpf.OptionsPanel;

internal sealed partial class WaveformNavigatorOptionsPanelView
    : OptionPanelControl
{

    public WaveformNavigatorOptionsPanelView()
        : base(false)
    {
        InitializeComponent();
    }

}
