/*
 * WPF user control; behaviour comes from its XAML, not from code here.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.SweepTab;

internal sealed partial class SignalGeneratorSweepStartFrequencyView
    : UserControl
{
    /// <summary>
    /// Loads the paired markup through InitializeComponent, adding no logic of its own.
    /// </summary>
    public SignalGeneratorSweepStartFrequencyView()
        => InitializeComponent();
}
