/*
 * Code-behind for a demo-signals options panel; it only passes a table-derived flag to its base
 * and loads its XAML.
 */
using Converters;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for DemoSignalsOptionPanelView.xaml
    /// </summary>
    internal sealed partial class DemoSignalsOptionPanelView
        : OptionPanelControl
    {
        public DemoSignalsOptionPanelView() : base((ValueTable.GetInt(4))!=0)
        {
            this.InitializeComponent();
        }
    }
}
