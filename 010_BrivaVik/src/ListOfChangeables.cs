/*
 * Extends the event-raising list so it also watches its items. Each added item gets the list's
 * handler attached to its Changed event, and each removed item has it detached. An item's change
 * is reported as ItemChanged followed by the list's own Changed.
 */
using System;

namespace BrivaVik
{
    public class ListOfChangeables<T> : ChangeableList<T>
        where T : IChangeable
    {

        public ListOfChangeables()
            :
            base()
        {
            item_OnChangedHandler += new EventHandler(item_OnChanged);
        }
        protected EventHandler item_OnChangedHandler;
        void item_OnChanged(object sender, EventArgs e)
        {
            // The index is looked up at the time of the change, so it is the item's first
            // position, or -1 if the item is absent.
            OnItemChanged(this, new ItemEventArgs<T>(list.IndexOf((T)sender), (T)sender));
        }
        protected override void OnItemAdded(object sender, ItemEventArgs<T> args)
        {
            if (args.Item != null)
                ((T)args.Item).Changed += item_OnChangedHandler;
            base.OnItemAdded(sender, args);
        }
        protected override void OnItemRemoved(object sender, ItemEventArgs<T> args)
        {
            if (args.Item != null)
                ((T)args.Item).Changed -= item_OnChangedHandler;
            base.OnItemRemoved(sender, args);
        }

        protected virtual void OnItemChanged(object sender, ItemEventArgs<T> args)
        {
            try
            {
                if (ItemChanged != null)
                    ItemChanged(sender, args);
                OnChanged(sender, null);
            }
            catch (Exception exc)
            {
            }
        }

        public event ItemEventHandler<T> ItemChanged;
    }

}
