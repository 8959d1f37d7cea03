/*
 * Code-behind for a unit source item control, limited to loading its XAML markup.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Details
{
    using System.Windows.Controls;

    internal sealed partial class UnitSourceItemView : UserControl
    {
        public UnitSourceItemView()
        {
            this.InitializeComponent();
        }
    }
}
