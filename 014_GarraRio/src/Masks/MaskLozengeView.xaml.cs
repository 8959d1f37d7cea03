using System.Windows.Controls;

namespace GarraRio.Wpf.Masks
{
    /// <summary>
    /// Interaction logic for MaskLozengeView.xaml
    /// </summary>
    internal sealed partial class MaskLozengeView : ListViewItem
    {
        /// <summary>
        /// Derives from ListViewItem, so this view is itself a list item container.
        /// </summary>
        public MaskLozengeView()
        {
            InitializeComponent();
        }
    }
}
