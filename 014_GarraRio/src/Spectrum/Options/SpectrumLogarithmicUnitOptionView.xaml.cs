/*
 * Code-behind for a XAML user control; two title mouse-down handlers open the
 * ArbitraryDbCalculator and DbmCalculator popups.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GarraRio.Wpf.Controls;

// ReSharper disable once CheckNamespace
namespace GarraRio.Wpf.Spectrum.Options;

internal sealed partial class SpectrumLogarithmicUnitOptionView : UserControl
{
    public SpectrumLogarithmicUnitOptionView()
    {
        InitializeComponent();
    }

    private void OnArbitraryDbTitleLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The event is handled only if OpenPopup reports true; a false result leaves it to other
        // handlers.
        e.Handled = ArbitraryDbCalculator.OpenPopup();
    }

    private void OnDbmTitleLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = DbmCalculator.OpenPopup();
    }
}
