/*
 * Code-behind holding just a constructor for a XAML-defined user control.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.SweepTab;

internal sealed partial class SignalGeneratorSweepModeView
    : UserControl
{
    /// <summary>
    /// InitializeComponent must run before any named XAML element exists.
    /// </summary>
    public SignalGeneratorSweepModeView()
        => InitializeComponent();
}
