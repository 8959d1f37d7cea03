/*
 * Routes a passed-focus event to the item view whose Index equals the event's ItemId, searching
 * entryList's descendants; without a match nothing happens.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Converters;

namespace GarraRio.Wpf.Triggers.Properties.DigitalTrigger;

internal sealed partial class DigitalTriggerEntryView : UserControl
{
    public DigitalTriggerEntryView() => InitializeComponent();

    private void OnFocusPassed(object sender, RoutedEventArgs e)
    {
        // The cast throws if the event carries arguments of any other type.
        var ev = (ItemDeleteEventArgs)e;

        var children = VisualTreeQueries.CollectDescendants<DigitalTriggerEntryItemView>(entryList);
        var view = children.FirstOrDefault(c => c.Index.Equals(ev.ItemId));
        var delete = ev.Delete;
        view?.ApplyDelete(delete);
    }
}
