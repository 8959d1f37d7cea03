/*
 * Builds one ChoiceElementButton per synchronized choice view model taken from ItemsSource and
 * adds each to the wrapping base layout. GroupEnabled is kept true only while the control is
 * enabled and at least one item is enabled. RefreshItems replaces the item list and skips the
 * rebuild when not forced and the Guids match in order. Otherwise it drops the item subscriptions
 * and children and recreates them, subscribing to each item's IsEnabled. A change to the control's
 * IsEnabled and any item's enablement both recompute GroupEnabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.ViewModels.Base;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.Controls.MultiState;

#nullable disable

internal sealed class SynchronizedChoiceWrappingMultiStateControl : WrappingMultiStateControl
{
    /// <summary>
    /// Snapshot of the last ItemsSource; it is null before the first refresh.
    /// </summary>
    private List<SynchronizedChoiceItemViewModelBase> items;

    /// <summary>
    /// Looked up once per instance by the button type's name; TryFindResource yields null when no
    /// such resource exists.
    /// </summary>
    private readonly Style choiceButtonStyle = (Style)Application.Current.TryFindResource(typeof(ChoiceElementButton).Name);

    private readonly CompositeDisposable subscriptions = new CompositeDisposable();
    public static readonly DependencyProperty GroupEnabledProperty;

    public SynchronizedChoiceWrappingMultiStateControl()
    {
        this.IsEnabledChanged += this.OnIsEnabledChanged;
        this.Unloaded += this.OnUnloaded;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        this.subscriptions.Clear();
    }

    public override void RefreshItems(bool forceRefresh = true)
    {
        // An ItemsSource of any other type is treated as empty, so a refresh removes all buttons.
        IEnumerable<SynchronizedChoiceItemViewModelBase> enumerable = base.ItemsSource as IEnumerable<SynchronizedChoiceItemViewModelBase>;
        // The previous snapshot is kept before replacement so it can be compared with the new
        // list.
        List<SynchronizedChoiceItemViewModelBase> list = this.items ?? new List<SynchronizedChoiceItemViewModelBase>();
        if (enumerable != null)
        {
            this.items = enumerable.ToList();
        }
        else
        {
            this.items = new List<SynchronizedChoiceItemViewModelBase>();
        }
        if (!forceRefresh && this.HasSameItems(list, this.items))
        {
            return;
        }
        this.subscriptions.Clear();
        this.ClearChildren();
        int index = 0;
        foreach (SynchronizedChoiceItemViewModelBase item in this.items)
        {
            IDisposable subscription = item.AttachMethodUp(() => item.IsEnabled, this.OnItemEnabledChanged);
            this.subscriptions.Add(subscription);
            // Buttons past the first row are one unit shorter. For example, with Columns 3 and
            // ButtonHeight 30, indexes 0 to 2 get 30 and index 3 onward get 29.
            double heightOffset = index < Columns ? 0 : -1;
            double height = ButtonHeight + heightOffset;
            ChoiceElementButton element = new ChoiceElementButton(index++)
            {
                Height = height,
                Style = choiceButtonStyle,
                DataContext = item
            };
            element.DataContextChanged(item);
            this.AddChild(element);
        }
        this.SetGroupEnabled();
    }

    private bool HasSameItems(List<SynchronizedChoiceItemViewModelBase> previousItems, List<SynchronizedChoiceItemViewModelBase> currentItems)
    {
        if (previousItems.Count == currentItems.Count)
        {
            // Order matters: the same items in a different order count as different and force a
            // rebuild.
            return previousItems.Select(o => o.Guid).SequenceEqual(currentItems.Select(o => o.Guid));
        }
        return false;
    }

    private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        this.SetGroupEnabled();
    }

    public bool GroupEnabled
    {
        get
        {
            return (bool)GetValue(GroupEnabledProperty);
        }
        set
        {
            SetValue(GroupEnabledProperty, value);
        }
    }

    static SynchronizedChoiceWrappingMultiStateControl()
    {
        GroupEnabledProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<SynchronizedChoiceWrappingMultiStateControl>(o => o.GroupEnabled), typeof(bool), typeof(SynchronizedChoiceWrappingMultiStateControl), new PropertyMetadata(false));
    }

    private void SetGroupEnabled()
    {
        // With no items yet, or with every item disabled, the group is disabled regardless of the
        // control's own state.
        this.GroupEnabled = this.IsEnabled && (this.items?.Any(item => item.IsEnabled) ?? false);
    }

    private void OnItemEnabledChanged(bool isEnabled)
    {
        this.SetGroupEnabled();
    }
}
