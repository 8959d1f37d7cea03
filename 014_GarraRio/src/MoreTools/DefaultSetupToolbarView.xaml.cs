/*
 * Loads this toolbar view's XAML, then sets the DefaultSetupToolbar control's label from the
 * string table.
 */
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class DefaultSetupToolbarView : UserControl
{
    public DefaultSetupToolbarView()
    {
        InitializeComponent();
        DefaultSetupToolbar.LabelResourceId = StringTable.GetString(862);
    }
}
