using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    /// <summary>
    /// Interaction logic for CopyAsTextToolView.xaml
    /// </summary>
    internal sealed partial class CopyAsTextToolView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup; without it this view renders empty.
        /// </summary>
        public CopyAsTextToolView() => InitializeComponent();
    }
}
