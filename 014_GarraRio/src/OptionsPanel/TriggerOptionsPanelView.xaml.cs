/*
 * Trigger options panel; passes false to the base and loads XAML.
 */
namespace GarraRio.Wpf.OptionsPanel;

internal sealed partial class TriggerOptionsPanelView
    : OptionPanelControl
{

    public TriggerOptionsPanelView()
        : base(false)
    {
        InitializeComponent();
    }

}
