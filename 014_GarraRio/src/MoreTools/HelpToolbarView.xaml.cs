/*
 * Loads this toolbar view's XAML, then sets the Help control's label from the string table.
 */
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class HelpToolbarView : UserControl
{
    public HelpToolbarView()
    {
        InitializeComponent();
        Help.LabelResourceId = StringTable.GetString(295);
    }
}
