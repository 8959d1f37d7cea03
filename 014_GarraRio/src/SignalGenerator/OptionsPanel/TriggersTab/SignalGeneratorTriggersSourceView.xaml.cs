/*
 * Code-behind for a WPF user control; everything visible is XAML-declared.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.TriggersTab;

internal sealed partial class SignalGeneratorTriggersSourceView
    : UserControl
{
    /// <summary>
    /// The only work is InitializeComponent, which loads and connects the markup.
    /// </summary>
    public SignalGeneratorTriggersSourceView()
        => InitializeComponent();
}
