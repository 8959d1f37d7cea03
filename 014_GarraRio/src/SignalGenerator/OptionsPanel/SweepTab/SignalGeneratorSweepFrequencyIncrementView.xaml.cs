/*
 * WPF user control whose content is defined entirely in paired XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.SweepTab;

internal sealed partial class SignalGeneratorSweepFrequencyIncrementView
    : UserControl
{
    /// <summary>
    /// InitializeComponent loads that XAML; without it the control renders empty.
    /// </summary>
    public SignalGeneratorSweepFrequencyIncrementView()
        => InitializeComponent();
}
