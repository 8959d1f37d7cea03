/*
 * Loads this toolbar view's XAML, then sets the FullscreenMode control's label from the string
 * table.
 */
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class FullscreenModeToolbarView : UserControl
{
    public FullscreenModeToolbarView()
    {
        InitializeComponent();
        FullscreenMode.LabelResourceId = StringTable.GetString(15530);
    }
}
