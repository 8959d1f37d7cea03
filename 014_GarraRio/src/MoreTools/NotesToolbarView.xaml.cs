/*
 * Builds the control from its markup, then assigns its button's label resource key.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class NotesToolbarView : UserControl
{
    public NotesToolbarView()
    {
        InitializeComponent();

        Notes.LabelResourceId = "k_button_notes_tips_subtitle";
    }
}
