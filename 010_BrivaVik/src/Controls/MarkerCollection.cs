using System;
using System.Collections.Generic;
using BrivaVik.Ranges;
using System.Windows.Forms;

namespace BrivaVik.Controls
{
    /// <summary>
    /// Collection of markers.
    /// </summary>
    public sealed class MarkerCollection : IList<Marker>
    {
        private object impl;
        /// <summary>
        /// Internal holder of markers.
        /// </summary>
        private IList<Marker> marker;

        /// <summary>
        /// Count of markers.
        /// </summary>
        public int Count { get { return marker.Count; } }

        /// <summary>
        /// Marker setter and getter.
        /// </summary>
        public Marker this[int index] { get { return marker[index]; } set { throw new Exception("The method or operation is not implemented."); } }


        /// <summary>
        /// Constructor for object that support markers ( SignalView, SignalViewChannel, SignalViewAxis )
        /// </summary>
        internal MarkerCollection(object impl)
        {
            this.impl = impl;

            // A null or unsupported owner matches none of these checks and ends in the
            // ArgumentException below, after impl has already been stored.
            if (impl is SignalView)
            {
                // markerLock is held only while the list reference is read, not during later Add,
                // Remove or enumeration through this wrapper.
                lock (((SignalView)impl).markerLock)
                {
                    // This shares the SignalView's own list object, so every change made here
                    // shows up in the view's markers.
                    marker = ((SignalView)impl).marker;
                    return;
                }
            }
            if (impl is SignalViewChannel)
            {
                marker = ((SignalViewChannel)impl).markerList;
                return;
            }
            if (impl is SignalViewAxis)
            {
                marker = ((SignalViewAxis)impl).Markers;
                return;
            }
            // Only SignalView, SignalViewChannel and SignalViewAxis can own markers.
            throw new ArgumentException("Unimplemented type supplied");
        }

        /// <summary>
        /// Adds the area marker.
        /// </summary>
        /// <param name="rangeX">The range X.</param>
        /// <param name="rangeY">The range Y.</param>
        public void AddArea(RangeD rangeX, RangeD rangeY)
        {
            // The three helpers all go through Add, so every marker reaches the owner's list by
            // the same path.
            this.Add(new Area(rangeX, rangeY));
        }

        /// <summary>
        /// Adds the vertical band marker.
        /// </summary>
        /// <param name="rangeX">The range X.</param>
        public void AddVerticalBand(RangeD rangeX)
        {
            this.Add(new VerticalBand(rangeX));
        }

        /// <summary>
        /// Adds the horisontal band marker.
        /// </summary>
        /// <param name="rangeY">The range Y.</param>
        public void AddHorisontalBand(RangeD rangeY)
        {
            this.Add(new HorisontalBand(rangeY));
        }

        #region IList<Marker> Members

        /// <summary>
        /// Indexes the of the specified marker.
        /// </summary>
        /// <param name="item">The marker.</param>
        public int IndexOf(Marker item)
        {
            return marker.IndexOf(item);
        }

        /// <summary>
        /// Inserts the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="item">The item.</param>
        public void Insert(int index, Marker item)
        {
            // Index checks and their exceptions come from the owner's list.
            marker.Insert(index, item);
        }

        /// <summary>
        /// Removes at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveAt(int index)
        {
            marker.RemoveAt(index);
        }

        #endregion

        #region ICollection<Marker> Members

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(Marker item)
        {
            // Markers are stored in the list obtained from the owner, so Count and the indexer
            // reflect the change at once.
            marker.Add(item);
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            marker.Clear();
        }

        /// <summary>
        /// Determines whether [contains] [the specified item].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// 	<c>true</c> if [contains] [the specified item]; otherwise, <c>false</c>.
        /// </returns>
        public bool Contains(Marker item)
        {
            return marker.Contains(item);
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(Marker[] array, int arrayIndex)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public bool Remove(Marker item)
        {
            // Returns false when the marker is not present.
            return marker.Remove(item);
        }

        #endregion

        #region IEnumerable<Marker> Members

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        public IEnumerator<Marker> GetEnumerator()
        {
            return marker.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return marker.GetEnumerator();
        }

        #endregion
    }
}
