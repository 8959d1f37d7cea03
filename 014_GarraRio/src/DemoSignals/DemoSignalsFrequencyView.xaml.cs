/*
 * Code-behind for a frequency view; construction just runs InitializeComponent, which builds the
 * elements declared in XAML.
 */
using GarraRio.Wpf.Controls;
using System.Windows.Controls;

namespace GarraRio.Wpf.DemoSignals
{
    /// <summary>
    /// Interaction logic for DemoSignalsFrequencyView.xaml
    /// </summary>
    internal sealed partial class DemoSignalsFrequencyView : UserControl
    {
        public DemoSignalsFrequencyView()
        {
            InitializeComponent();
        }
    }
}
