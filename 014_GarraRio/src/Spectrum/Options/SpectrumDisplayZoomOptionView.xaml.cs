/*
 * Code-behind for a XAML user control; two title mouse-down handlers open the StartCalculator and
 * StopCalculator popups.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarraRio.Wpf.Controls;

// ReSharper disable once CheckNamespace
namespace GarraRio.Wpf.Spectrum.Options;

internal sealed partial class SpectrumDisplayZoomOptionView : UserControl
{
    public SpectrumDisplayZoomOptionView()
    {
        InitializeComponent();
    }

    private void OnStartTitleLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Marks the click handled only when OpenPopup returns true, leaving it to other handlers
        // otherwise.
        e.Handled = StartCalculator.OpenPopup();
    }

    private void OnStopTitleLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = StopCalculator.OpenPopup();
    }
}
