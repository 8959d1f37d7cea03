/*
 * Code-behind that only loads the enabled indicators view from its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements;

internal sealed partial class MeasurementsIndicatorsEnabledView : UserControl
{
    public MeasurementsIndicatorsEnabledView()
    {
        InitializeComponent();
    }
}
