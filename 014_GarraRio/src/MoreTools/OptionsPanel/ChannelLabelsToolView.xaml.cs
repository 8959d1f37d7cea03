using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    /// <summary>
    /// Interaction logic for ChannelLabelsToolView.xaml
    /// </summary>
    internal sealed partial class ChannelLabelsToolView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; without it this view renders empty.
        /// </summary>
        public ChannelLabelsToolView() => InitializeComponent();
    }
}
