/*
 * Code-behind for a user control that loads its markup and handles left mouse presses aimed at
 * DelayCalculator.
 */
using System.Windows.Controls;
using System.Windows.Input;
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.WaveformNavigator;

#pragma warning disable S100 // Class name should not use object suffix
internal partial class MaxBuffersView : UserControl
{
    public MaxBuffersView()
    {
        InitializeComponent();
    }

    private void OnDelayCalculatorPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
    {
        // The press is marked handled only when OpenPopup returns true; otherwise the event keeps
        // routing to other handlers.
        args.Handled = DelayCalculator.OpenPopup();
    }
}
