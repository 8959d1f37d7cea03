/*
 * Code-behind for a user control that only loads its XAML content and adds no logic.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions
{
    /// <summary>
    /// Interaction logic for ChannelAccelerometerAxisSelectView.xaml
    /// </summary>
    internal sealed partial class ChannelAccelerometerAxisSelectView : UserControl
    {
        public ChannelAccelerometerAxisSelectView() => InitializeComponent();
    }
}
