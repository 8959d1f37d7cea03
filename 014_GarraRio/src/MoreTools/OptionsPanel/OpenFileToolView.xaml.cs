using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>Options view for the open-file tool.</summary>
internal sealed partial class OpenFileToolView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined content; without this call the view stays empty.
    /// </summary>
    public OpenFileToolView() => InitializeComponent();
}
