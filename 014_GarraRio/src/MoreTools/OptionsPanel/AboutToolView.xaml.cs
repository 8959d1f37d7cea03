using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    /// <summary>
    /// Interaction logic for AboutToolView.xaml
    /// </summary>
    internal sealed partial class AboutToolView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; without it this view renders empty.
        /// </summary>
        public AboutToolView() => InitializeComponent();
    }
}
