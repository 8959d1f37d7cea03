/*
 * Loads this toolbar view's XAML, then sets the Instruments control's label from the string table.
 */
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class InstrumentsToolbarView : UserControl
{
    public InstrumentsToolbarView()
    {
        InitializeComponent();
        Instruments.LabelResourceId = StringTable.GetString(879);
    }
}
