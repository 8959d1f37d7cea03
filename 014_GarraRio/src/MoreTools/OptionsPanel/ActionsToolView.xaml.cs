using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    /// <summary>
    /// Interaction logic for ActionsToolView.xaml
    /// </summary>
    internal sealed partial class ActionsToolView : UserControl
    {
        /// <summary>
        /// Must call InitializeComponent first, or named XAML elements stay null.
        /// </summary>
        public ActionsToolView() => InitializeComponent();
    }
}
