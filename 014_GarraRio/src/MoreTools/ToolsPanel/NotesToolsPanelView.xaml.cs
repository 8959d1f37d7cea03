/*
 * Tools-panel item that loads its XAML markup, then points the Notes element's label at the
 * notes-header resource.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class NotesToolsPanelView : ToolsPanelPresenterItem
{
    public NotesToolsPanelView()
    {
        InitializeComponent();
        // Notes is created by InitializeComponent, so this must run after it.
        Notes.LabelResourceId = ResourceIdentifiers.NotesHeader;
    }
}
