/*
 * Code-behind for an amplitude view; the constructor only builds the control tree defined in its
 * XAML markup.
 */
using GarraRio.Wpf.Controls;
using System.Windows.Controls;

namespace GarraRio.Wpf.DemoSignals
{
    /// <summary>
    /// Interaction logic for DemoSignalsAmplitudeView.xaml
    /// </summary>
    internal sealed partial class DemoSignalsAmplitudeView : UserControl
    {
        public DemoSignalsAmplitudeView()
        {
            InitializeComponent();
        }
    }
}
