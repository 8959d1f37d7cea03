/*
 * Code-behind for the logging-enabled user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements;

internal sealed partial class MeasurementLoggingEnabledView : UserControl
{
    public MeasurementLoggingEnabledView()
    {
        this.InitializeComponent();
    }
}
