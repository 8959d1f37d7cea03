/*
 * Appends a sequence to a BindingList with its change events muted, so bound views get one reset
 * notice afterwards instead of one notice per added item.
 */
using System.ComponentModel;

namespace Velbebex.Windows.ComponentModel;

public static class BindingListExtensions
{
    public static void AddRange<T>(this BindingList<T> bindingList, IEnumerable<T> collection)
    {
        ArgumentNullException.ThrowIfNull(collection, nameof(collection));

        bool raiseListChanged = bindingList.RaiseListChangedEvents;
        try
        {
            bindingList.RaiseListChangedEvents = false;

            foreach (T item in collection)
            {
                bindingList.Add(item);
            }
        }
        finally
        {
            // This runs in finally, so a throw from the sequence or from Add never leaves events
            // muted, and items already added stay.
            bindingList.RaiseListChangedEvents = raiseListChanged;

            if (bindingList.RaiseListChangedEvents)
            {
                bindingList.ResetBindings();
            }
        }
    }
}
