/*
 * Minimal partial class pairing a sealed user control with its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.SweepTab;

internal sealed partial class SignalGeneratorSweepStopFrequencyView
    : UserControl
{
    /// <summary>
    /// The constructor delegates all setup to InitializeComponent, which parses the markup.
    /// </summary>
    public SignalGeneratorSweepStopFrequencyView()
        => InitializeComponent();
}
