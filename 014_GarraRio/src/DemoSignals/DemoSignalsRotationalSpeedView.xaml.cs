/*
 * Code-behind for a rotational speed view, whose constructor only calls InitializeComponent to
 * build the elements from its XAML.
 */
using GarraRio.Wpf.Controls;
using System.Windows.Controls;

namespace GarraRio.Wpf.DemoSignals
{
    /// <summary>
    /// Interaction logic for DemoSignalsRotationalSpeed.
    /// </summary>
    internal sealed partial class DemoSignalsRotationalSpeedView : UserControl
    {
        public DemoSignalsRotationalSpeedView()
        {
            InitializeComponent();
        }
    }
}
