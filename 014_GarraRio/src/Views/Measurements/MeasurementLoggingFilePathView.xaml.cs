/*
 * Code-behind for the logging file-path user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements;

internal sealed partial class MeasurementLoggingFilePathView : UserControl
{
    public MeasurementLoggingFilePathView()
    {
        this.InitializeComponent();
    }
}
