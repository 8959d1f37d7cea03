/*
 * Supplies a ListView whose item containers are StyledListViewItem instances, so styles aimed at
 * that type apply, and which follows change notifications of whatever items source it is given.
 */
using System.Windows;
using System.Windows.Controls;

namespace Converters
{
    [StyleTypedProperty(Property="ItemContainerStyle", StyleTargetType=typeof(StyledListViewItem))]
    internal sealed class StyledListView : ListView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new StyledListViewItem();
        }

        /// <summary>
        /// Items that are already StyledListViewItem serve as their own container, and every other
        /// item is wrapped by GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is StyledListViewItem;
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // Detaching from the old source before attaching to the new one keeps a replaced
            // collection from still raising events into this list.
            if (oldValue is System.Collections.Specialized.INotifyCollectionChanged oldNotify)
            {
                oldNotify.CollectionChanged -= OnCollectionChanged;
            }
            if (newValue is System.Collections.Specialized.INotifyCollectionChanged newNotify)
            {
                newNotify.CollectionChanged += OnCollectionChanged;
            }
        }

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
        }
    }

    internal sealed class StyledListViewItem : ListViewItem
    {
    }
}
