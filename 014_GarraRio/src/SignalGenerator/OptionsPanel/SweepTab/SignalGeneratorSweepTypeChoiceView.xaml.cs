/*
 * Sealed user control, internal to this assembly, defined by its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.SweepTab;

internal sealed partial class SignalGeneratorSweepTypeChoiceView
    : UserControl
{
    /// <summary>
    /// Runs InitializeComponent so the markup's elements and bindings are created.
    /// </summary>
    public SignalGeneratorSweepTypeChoiceView()
        => InitializeComponent();
}
