/*
 * Partial code-behind that only loads the XAML-defined layout.
 */
namespace GarraRio.Wpf.Measurements;

internal sealed partial class MeasurementLoggingTimeLimitView
{
    public MeasurementLoggingTimeLimitView()
    {
        InitializeComponent();
    }
}
