/*
 * Loads this toolbar view's XAML, then sets the Masks control's label from the string table.
 */
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class MasksToolbarView : UserControl
{
    public MasksToolbarView()
    {
        InitializeComponent();
        Masks.LabelResourceId = StringTable.GetString(15365);
    }
}
