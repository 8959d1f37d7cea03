/*
 * Code-behind for a digital-channels options panel; it only passes a table-derived flag to its
 * base and loads its XAML.
 */
using Converters;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for DigitalChannelsOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class DigitalChannelsOptionsPanelView
        : OptionPanelControl
    {
        public DigitalChannelsOptionsPanelView(): base((ValueTable.GetInt(1))!=0)
        {
            InitializeComponent();
        }
    }
}
