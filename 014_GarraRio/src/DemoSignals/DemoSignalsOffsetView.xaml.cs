/*
 * Code-behind for an offset view; its constructor loads the XAML-defined elements and adds no
 * behaviour.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.DemoSignals
{
    /// <summary>
    /// Interaction logic for DemoSignalsOffsetView.xaml
    /// </summary>
    internal sealed partial class DemoSignalsOffsetView : UserControl
    {
        public DemoSignalsOffsetView()
        {
            InitializeComponent();
        }
    }
}
