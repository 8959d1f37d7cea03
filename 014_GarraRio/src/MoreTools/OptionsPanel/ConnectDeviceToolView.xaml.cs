using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    /// <summary>
    /// Interaction logic for ConnectDeviceToolView.xaml
    /// </summary>
    internal sealed partial class ConnectDeviceToolView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; without it this view renders empty.
        /// </summary>
        public ConnectDeviceToolView() => InitializeComponent();
    }
}
