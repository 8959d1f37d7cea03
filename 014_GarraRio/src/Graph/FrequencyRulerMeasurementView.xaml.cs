using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Graph;

/// <summary>
/// Control that displays frequency and RPM readouts.
/// </summary>
internal sealed partial class FrequencyRulerMeasurementView : UserControl
{
    public FrequencyRulerMeasurementView()
    {
        // Loads the XAML-defined content; named child elements are unavailable until this call
        // returns.
        InitializeComponent();
    }
}
