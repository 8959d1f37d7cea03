using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>Options view for the notes tool.</summary>
internal sealed partial class NotesToolView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined content; without this call the view stays empty.
    /// </summary>
    public NotesToolView() => InitializeComponent();
}
