/*
 * A single-selection ListView whose selection follows the current item of its collection view and
 * whose item containers are ChoicePresenterItem instances. It subscribes to change notifications
 * from whatever ItemsSource it is given. It drops that subscription when the source is swapped or
 * the control unloads. After a Move, if the selected item is still the view's current item, it
 * marks that item's container as selected again.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls.MultiState;

[StyleTypedProperty(
    Property = nameof(ItemContainerStyle),
    StyleTargetType = typeof(ChoicePresenterItem))]
internal sealed class ChoicePresenter : ListView
{
    public ChoicePresenter()
    {
        SelectionMode = SelectionMode.Single;

        // Keeps SelectedItem tied to the collection view's CurrentItem, which the Move handler
        // compares against.
        IsSynchronizedWithCurrentItem = true;

        Unloaded += ChoicePresenter_Unloaded;
    }

    private void ChoicePresenter_Unloaded(object sender, RoutedEventArgs e)
    {
        if (ItemsSource is INotifyCollectionChanged source)
        {
            // Without this, the source would still hold a handler pointing at an unloaded control.
            source.CollectionChanged -= ControlCollectionChanged;
        }
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
        return new ChoicePresenterItem();
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        return item is ChoicePresenterItem;
    }

    protected override void OnItemsSourceChanged(
        IEnumerable oldValue, IEnumerable newValue)
    {
        base.OnItemsSourceChanged(oldValue, newValue);

        if (oldValue is INotifyCollectionChanged ov)
        {
            ov.CollectionChanged -= ControlCollectionChanged;
        }

        if (newValue is INotifyCollectionChanged nv)
        {
            nv.CollectionChanged += ControlCollectionChanged;
        }
    }

    private void ControlCollectionChanged(
        object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Adds, removes, replaces and resets are left to ListView's own handling.
        if (e.Action is not NotifyCollectionChangedAction.Move)
        {
            return;
        }

        if (!Equals(
            SelectedItem,
            ((CollectionView)Items).CurrentItem))
        {
            return;
        }

        // Returns quietly when the container has not been generated, for example when the row is
        // virtualized away.
        if (ItemContainerGenerator
            .ContainerFromItem(SelectedItem) is not ListViewItem item)
        {
            return;
        }

        item.IsSelected = true;
    }
}
