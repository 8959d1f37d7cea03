/*
 * Exposes the channels of a SignalView through the IList interface, but each list method, property
 * and enumerator here throws an Exception. Most messages come from StringResources.GetString with
 * a numeric key; the indexer setter and CopyTo use a literal message instead. The internal
 * constructor only records the owning SignalView.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BrivaVik.Controls
{
    /// <summary>
    /// Class that represents a collection of SignalViewChannel objects
    /// </summary>
    public sealed class ChannelCollection : IList<ISignalViewChannel>
    {
        /// <summary>
        /// Owning SignalView, assigned once in the constructor.
        /// </summary>
        private SignalView sv;
        /// <summary>
        /// Internal, so only code in this assembly can create a ChannelCollection.
        /// </summary>
        internal ChannelCollection(SignalView sv)
        {
            this.sv = sv;
        }
        #region IList<ISignalViewChannel> Members

        public int IndexOf(ISignalViewChannel item)
        {
            throw new Exception(StringResources.GetString(6647));
        }

        public void Insert(int index, ISignalViewChannel item)
        {
            throw new Exception(StringResources.GetString(6597));
        }

        public void RemoveAt(int index)
        {
            throw new Exception(StringResources.GetString(6416));
        }

        /// <summary>
        /// Both accessors throw, so reading by index fails just as writing does.
        /// </summary>
        public ISignalViewChannel this[int index]
        {
            get
            {
                throw new Exception(StringResources.GetString(6473));
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion

        #region ICollection<ISignalViewChannel> Members

        public void Add(ISignalViewChannel item)
        {
            throw new Exception(StringResources.GetString(6866));
        }

        public void Clear()
        {
            throw new Exception(StringResources.GetString(6694));
        }

        public bool Contains(ISignalViewChannel item)
        {
            throw new Exception(StringResources.GetString(6778));
        }

        public void CopyTo(ISignalViewChannel[] array, int arrayIndex)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Count and IsReadOnly throw as well, so code that checks them before treating the object
        /// as an ICollection fails at that check.
        /// </summary>
        public int Count
        {
            get
            {
                throw new Exception(StringResources.GetString(7071));
            }
        }

        public bool IsReadOnly
        {
            get
            {
                throw new Exception(StringResources.GetString(7132));
            }
        }

        public bool Remove(ISignalViewChannel item)
        {
            throw new Exception(StringResources.GetString(6953));
        }

        #endregion

        #region IEnumerable<ISignalViewChannel> Members

        /// <summary>
        /// The throw happens at the GetEnumerator call itself, so a foreach over the collection
        /// fails before reaching any element; the non-generic enumerator below behaves the same
        /// way.
        /// </summary>
        public IEnumerator<ISignalViewChannel> GetEnumerator()
        {
            throw new Exception(StringResources.GetString(7024));
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            throw new Exception(StringResources.GetString(7355));
        }

        #endregion
    }
}
