/*
 * Adds a sequence of items to a BindingList with per-item ListChanged notifications switched off,
 * then raises one reset so bound controls refresh once.
 */
using System.ComponentModel;



namespace NoiseVibrationHarshness.Gui.Diagram;

public static class BindingListExtensions
{
    public static void AddRange<T>(this BindingList<T> bindingList, IEnumerable<T> collection)
    {
        ArgumentNullException.ThrowIfNull(collection);

        var raiseEvent = bindingList.RaiseListChangedEvents;
        try
        {
            bindingList.RaiseListChangedEvents = false;
            foreach (var item in collection)
            {
                bindingList.Add(item);
            }
        }
        finally
        {
            // The caller's setting is restored in finally, so an enumeration that throws never
            // leaves notifications off; items added before the throw remain.
            bindingList.RaiseListChangedEvents = raiseEvent;
            if (bindingList.RaiseListChangedEvents)
            {
                bindingList.ResetBindings();
            }
        }
    }
}
