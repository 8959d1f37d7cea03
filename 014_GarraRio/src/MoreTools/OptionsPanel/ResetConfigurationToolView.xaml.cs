using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>Options view for the reset-configuration tool.</summary>
internal sealed partial class ResetConfigurationToolView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined content; without this call the view stays empty.
    /// </summary>
    public ResetConfigurationToolView() => InitializeComponent();
}
