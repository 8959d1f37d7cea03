/*
 * Code-behind that only loads the export configuration view from its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements;

internal sealed partial class MeasurementsExportConfigurationView : UserControl
{
    public MeasurementsExportConfigurationView()
    {
        InitializeComponent();
    }
}
