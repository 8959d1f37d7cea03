/*
 * Viewports options panel; passes false to the base and loads XAML.
 */
namespace GarraRio.Wpf.OptionsPanel;

internal sealed partial class ViewportsOptionsPanelView
    : OptionPanelControl
{

    public ViewportsOptionsPanelView()
        : base(false)
    {
        InitializeComponent();
    }

}
