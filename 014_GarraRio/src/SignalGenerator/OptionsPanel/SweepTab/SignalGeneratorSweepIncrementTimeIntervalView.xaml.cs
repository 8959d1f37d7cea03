/*
 * Sealed WPF user control; all layout and bindings live in XAML markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.SweepTab;

internal sealed partial class SignalGeneratorSweepIncrementTimeIntervalView
    : UserControl
{
    /// <summary>
    /// The constructor only runs InitializeComponent to build the markup's visual tree.
    /// </summary>
    public SignalGeneratorSweepIncrementTimeIntervalView()
        => InitializeComponent();
}
