/*
 * Loads this toolbar view's XAML, then sets the MathChannels control's label from the string
 * table.
 */
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class MathChannelsToolbarView : UserControl
{
    public MathChannelsToolbarView()
    {
        InitializeComponent();
        MathChannels.LabelResourceId = StringTable.GetString(15836);
    }
}
