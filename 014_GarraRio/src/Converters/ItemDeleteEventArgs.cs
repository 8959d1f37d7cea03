/*
 * Carries an item id and a delete flag with a routed event, so that handlers up the tree know
 * which item it concerns.
 */
using System.Windows;

namespace Converters
{
    internal sealed class ItemDeleteEventArgs : RoutedEventArgs
    {
        #region Fields
        private readonly int _itemId;
        private readonly bool _delete;
        #endregion

        #region Constructor
        /// <summary>
        /// The constructor is internal, so only code in this assembly can create these arguments.
        /// The values are read-only once set.
        /// </summary>
        internal ItemDeleteEventArgs(RoutedEvent routedEvent, int itemId, bool delete) : base(routedEvent)
        {
            _itemId = itemId;
            _delete = delete;
        }
        #endregion

        #region Properties
        public int ItemId
        {
            get { return _itemId; }
        }

        public bool Delete
        {
            get { return _delete; }
        }
        #endregion
    }
}
