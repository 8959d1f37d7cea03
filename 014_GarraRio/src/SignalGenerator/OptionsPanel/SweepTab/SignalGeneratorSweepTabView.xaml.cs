/*
 * User control whose visual content is declared solely in its XAML partial.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.SweepTab;

internal sealed partial class SignalGeneratorSweepTabView
    : UserControl
{
    /// <summary>
    /// InitializeComponent builds the tree; no other initialization happens here.
    /// </summary>
    public SignalGeneratorSweepTabView()
        => InitializeComponent();
}
