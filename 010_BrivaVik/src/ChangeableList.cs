/*
 * Wraps a List<T> and raises events whenever an item enters or leaves it, so observers can track
 * the contents. Each mutating method changes the inner list (reading the item first when removing)
 * and then calls OnItemAdded or OnItemRemoved. Those hooks fire the item-specific event and then
 * the general Changed event. Subclasses override the hooks to react to membership changes, and can
 * call OnChanged to signal a change that doesn't alter membership.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BrivaVik.Signals;


namespace BrivaVik
{
    public class ChangeableList<T> : IList<T>, IChangeable
    {
        /// <summary>
        /// Holds the items; it is protected so subclasses can read it, but changes made directly on
        /// it raise no events.
        /// </summary>
        protected List<T> list = new List<T>();
        public virtual T this[int index]
        {
            get
            {
                return list[index];
            }
            // Replacing an item is reported as a removal of the old value followed by an addition
            // of the new one at the same index, so Changed fires twice.
            set
            {
                OnItemRemoved(this, new ItemEventArgs<T>(index, list[index]));
                list[index] = value;
                OnItemAdded(this, new ItemEventArgs<T>(index, list[index]));
            }
        }

        public virtual int Count
        {
            get
            {
                return list.Count;
            }
        }
        bool ICollection<T>.IsReadOnly
        {
            get
            {
                return ((IList<T>)list).IsReadOnly;
            }
        }

        public virtual int IndexOf(T item)
        {
            return list.IndexOf(item);
        }

        public virtual void Insert(int index, T item)
        {
            list.Insert(index, item);
            OnItemAdded(this, new ItemEventArgs<T>(index, list[index]));
        }

        public virtual void RemoveAt(int index)
        {
            T previous = list[index];
            list.RemoveAt(index);
            OnItemRemoved(this, new ItemEventArgs<T>(index, previous));
        }

        public virtual void Add(T item)
        {
            list.Add(item);
            OnItemAdded(this, new ItemEventArgs<T>(list.Count - 1, item));
        }

        public virtual void AddRange(IEnumerable<T> collection)
        {
            foreach (T item in collection)
            {
                list.Add(item);
                // Each item is reported on its own; adding three items to a two-item list reports
                // indices 2, 3 and 4.
                OnItemAdded(this, new ItemEventArgs<T>(list.Count - 1, item));
            }
        }

        public virtual void Clear()
        {
            // Items are taken from the front one by one so each gets its own ItemRemoved at index
            // 0; an empty list raises nothing.
            while (list.Count > 0)
            {
                T item = list[0];
                list.RemoveAt(0);
                OnItemRemoved(this, new ItemEventArgs<T>(0, item));
            }
        }

        public virtual bool Contains(T item)
        {
            return list.Contains(item);
        }

        public virtual void CopyTo(T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public virtual bool Remove(T item)
        {
            bool res = list.Remove(item);
            // Index -1 is passed because the position of the removed item is not looked up.
            if (res)
                OnItemRemoved(this, new ItemEventArgs<T>(-1, item));
            return res;
        }


        public IEnumerator<T> GetEnumerator()
        {
            return (IEnumerator<T>)list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)list.GetEnumerator();

        }

        private EventHandler _Changed;
        public event EventHandler Changed
        {
            add
            {
                // This is a lock-free update: the combined delegate is stored only if _Changed
                // still holds the value read, otherwise the loop retries with the newer value.
                EventHandler MyEvent, newEvent;
                do
                {
                    MyEvent = _Changed;
                    newEvent = (EventHandler)Delegate.Combine(MyEvent, value);
                }
                while (System.Threading.Interlocked.CompareExchange(
                    ref _Changed, newEvent, MyEvent) != MyEvent);
            }
            remove
            {
                EventHandler MyEvent, newEvent;
                do
                {
                    MyEvent = _Changed;
                    newEvent = (EventHandler)Delegate.Remove(MyEvent, value);
                }
                while (System.Threading.Interlocked.CompareExchange(
                    ref _Changed, newEvent, MyEvent) != MyEvent);
            }
        }

        protected virtual void OnItemAdded(object sender, ItemEventArgs<T> args)
        {
            // ItemAdded handlers run before Changed handlers, and Changed gets null event args. An
            // exception from any handler stops the remaining ones and is not passed to the caller.
            try
            {
                if (ItemAdded != null)
                    ItemAdded(sender, args);
                if (_Changed != null)
                    _Changed(sender, null);
            }
            catch (Exception exc)
            {
            }
        }

        public event ItemEventHandler<T> ItemAdded;

        protected virtual void OnItemRemoved(object sender, ItemEventArgs<T> args)
        {
            try
            {
                if (ItemRemoved != null)
                    ItemRemoved(sender, args);
                if (_Changed != null)
                    _Changed(sender, null);
            }
            catch (Exception exc)
            {
            }
        }

        public event ItemEventHandler<T> ItemRemoved;
        protected virtual void OnChanged(object sender, EventArgs args)
        {
            try
            {
                if (_Changed != null)
                    _Changed(sender, null);
            }
            catch (Exception exc)
            {
            }
        }
    }
}
