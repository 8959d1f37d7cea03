/*
 * Code-behind for a software filter selection item control; its constructor just loads the XAML
 * layout.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Options
{
    using System.Windows.Controls;

    internal sealed partial class SoftwareFilterSelectionItemView : UserControl
    {
        public SoftwareFilterSelectionItemView()
        {
            InitializeComponent();
        }
    }
}
