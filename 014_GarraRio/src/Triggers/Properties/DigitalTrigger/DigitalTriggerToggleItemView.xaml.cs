/*
 * Code-behind for a toggle item view that only loads its markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger;

internal sealed partial class DigitalTriggerToggleItemView : UserControl
{
    public DigitalTriggerToggleItemView() => InitializeComponent();
}
