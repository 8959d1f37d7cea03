/*
 * Code-behind for a digital trigger view that only loads markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger;

internal sealed partial class DigitalTriggerView : UserControl
{
    public DigitalTriggerView() => InitializeComponent();
}
