/*
 * Code-behind for a user control that only loads its XAML content and adds no logic.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions
{
    /// <summary>
    /// Interaction logic for ChannelBandwidthFilterOptionView.xaml
    /// </summary>
    internal sealed partial class ChannelBandwidthFilterOptionView : UserControl
    {
        public ChannelBandwidthFilterOptionView() => InitializeComponent();
    }
}
