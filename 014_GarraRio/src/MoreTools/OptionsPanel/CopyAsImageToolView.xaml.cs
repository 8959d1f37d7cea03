using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
    /// <summary>
    /// Interaction logic for CopyAsImageToolView.xaml
    /// </summary>
    internal sealed partial class CopyAsImageToolView : UserControl
    {
        /// <summary>
        /// Must call InitializeComponent first, or named XAML elements stay null.
        /// </summary>
        public CopyAsImageToolView() => InitializeComponent();
    }
}
