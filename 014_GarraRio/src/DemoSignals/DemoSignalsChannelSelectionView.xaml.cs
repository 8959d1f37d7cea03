/*
 * Code-behind for a channel selection view, holding no logic beyond loading the control tree from
 * its XAML markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.DemoSignals
{
    /// <summary>
    /// Interaction logic for DemoSignalsChannelSelectionView.xaml
    /// </summary>
    internal sealed partial class DemoSignalsChannelSelectionView : UserControl
    {
        public DemoSignalsChannelSelectionView()
        {
            InitializeComponent();
        }
    }
}
