/*
 * Code-behind for a capture-limit view built on MeasurementLoggingLimitBaseView; its constructor
 * only loads the XAML.
 */
using Velbebex.ViewModels.Measurements;

namespace GarraRio.Wpf.Measurements;

internal sealed partial class MeasurementLoggingCaptureLimitView : MeasurementLoggingLimitBaseView
{
    public MeasurementLoggingCaptureLimitView()
    {
        this.InitializeComponent();
    }
}
