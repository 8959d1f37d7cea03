/*
 * Code-behind for a toggle view that only loads its markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger;

internal sealed partial class DigitalTriggerToggleView : UserControl
{
    public DigitalTriggerToggleView() => InitializeComponent();
}
