using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    /// <summary>
    /// Interaction logic for AnnotationsToolView.xaml
    /// </summary>
    internal sealed partial class AnnotationsToolView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; without it this view renders empty.
        /// </summary>
        public AnnotationsToolView() => InitializeComponent();
    }
}
