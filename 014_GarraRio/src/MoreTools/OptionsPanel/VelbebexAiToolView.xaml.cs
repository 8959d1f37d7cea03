using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>Options view for the AI tool.</summary>
internal sealed partial class VelbebexAiToolView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined content; without this call the view stays empty.
    /// </summary>
    public VelbebexAiToolView() => InitializeComponent();
}
