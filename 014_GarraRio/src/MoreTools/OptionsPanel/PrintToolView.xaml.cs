using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>Options view for the print tool.</summary>
internal sealed partial class PrintToolView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined content; without this call the view stays empty.
    /// </summary>
    public PrintToolView() => InitializeComponent();
}
