/*
 * Internal sealed WPF user control whose layout comes from paired XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.TriggersTab;

internal sealed partial class SignalGeneratorTriggersTabView
    : UserControl
{
    /// <summary>
    /// InitializeComponent instantiates the XAML content; omitting it leaves the control blank.
    /// </summary>
    public SignalGeneratorTriggersTabView()
        => InitializeComponent();
}
