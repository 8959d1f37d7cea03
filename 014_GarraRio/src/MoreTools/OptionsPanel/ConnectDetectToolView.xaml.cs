using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    /// <summary>
    /// Interaction logic for ConnectDetectToolView.xaml
    /// </summary>
    internal sealed partial class ConnectDetectToolView : UserControl
    {
        /// <summary>
        /// Must call InitializeComponent first, or named XAML elements stay null.
        /// </summary>
        public ConnectDetectToolView() => InitializeComponent();
    }
}
