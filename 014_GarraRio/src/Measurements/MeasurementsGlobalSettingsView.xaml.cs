/*
 * Code-behind that only loads the global settings view from its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements;

internal sealed partial class MeasurementsGlobalSettingsView : UserControl
{
    public MeasurementsGlobalSettingsView()
    {
        InitializeComponent();
    }
}
