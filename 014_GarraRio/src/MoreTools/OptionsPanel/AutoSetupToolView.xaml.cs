using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    /// <summary>
    /// Interaction logic for AutoSetupToolView.xaml
    /// </summary>
    internal sealed partial class AutoSetupToolView : UserControl
    {
        /// <summary>
        /// Must call InitializeComponent first, or named XAML elements stay null.
        /// </summary>
        public AutoSetupToolView() => InitializeComponent();
    }
}
