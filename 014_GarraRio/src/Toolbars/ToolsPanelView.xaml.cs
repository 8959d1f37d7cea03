/*
 * Keeps a height-limited list of favourite tools for the tools panel and mirrors the view model's
 * filtered favourites into it. When the data context becomes a ToolsPanelViewModel, the list is
 * seeded with the more-tools entry at index 0 and then the favourites in reverse order. Collection
 * changes on the view model update the list incrementally, and resizes of the list view trigger
 * UpdateFavourites. UpdateFavourites trims or refills the list to two items per row that fits in
 * ActualHeight.
 */
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.Toolbars;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.Toolbars;

/// <summary>
/// Interaction logic for ToolsPanelView.xaml
/// </summary>
internal sealed partial class ToolsPanelView
{
    #region Fields

    /// <summary>
    /// Read-only from outside; the constructor assigns each instance its own collection so
    /// instances never share the metadata default.
    /// </summary>
    public static readonly DependencyPropertyKey FavouriteToolsPropertyKey = DependencyProperty.RegisterReadOnly(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolsPanelView>(x => x.FavouriteTools),
        typeof(ObservableCollection<ViewModelBase>), typeof(ToolsPanelView),
        new PropertyMetadata(new ObservableCollection<ViewModelBase>())
    );

    public static readonly DependencyProperty FavouriteToolsProperty = FavouriteToolsPropertyKey.DependencyProperty;

    public static readonly DependencyProperty FullHeightProperty =
        DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ToolsPanelView>(x => x.FullHeight), typeof(double), typeof(ToolsPanelView), new PropertyMetadata(default(double)));

    /// <summary>
    /// Holds the constructor's event subscriptions; each is handed to the view model's
    /// ShouldDispose when a ToolsPanelViewModel arrives.
    /// </summary>
    private readonly CompositeDisposable _disposable = [];
    private ToolsPanelViewModel? _dataContext;
    /// <summary>
    /// Assigning a new subscription disposes the previous one, so only one favourites subscription
    /// stays active.
    /// </summary>
    private readonly SerialDisposable _favouritesSubscription = new();

    #endregion

    #region Properties

    public ObservableCollection<ViewModelBase> FavouriteTools =>
        (ObservableCollection<ViewModelBase>)GetValue(FavouriteToolsProperty);

    public double FullHeight
    {
        get => (double)GetValue(FullHeightProperty);
        private set => SetValue(FullHeightProperty, value);
    }

    #endregion

    #region Events

    public event Action? FavouritesChanged;

    #endregion
    
    #region Constructors

    public ToolsPanelView()
    {
        // Replaces the shared default collection from the metadata with a per-instance one before
        // the XAML loads.
        SetValue(FavouriteToolsPropertyKey, new ObservableCollection<ViewModelBase>());
        InitializeComponent();

        _disposable.Add(Observable
            .FromEventPattern<DependencyPropertyChangedEventHandler, DependencyPropertyChangedEventArgs>(
                x => DataContextChanged += x, x => DataContextChanged -= x).Subscribe(e =>
                OnDataContextChanged(e.EventArgs)));

        ToolsPanelListView.SizeChanged += (sender, _) => UpdateFavourites();

        _disposable.Add(Observable.FromEventPattern<SizeChangedEventHandler, SizeChangedEventArgs>(
            x => ToolsPanelListView.SizeChanged += x, x => ToolsPanelListView.SizeChanged -= x).Subscribe(e =>
            OnToolsPanelSizeChanged(e.Sender, e.EventArgs)));
    }

    #endregion

    #region Methods

    private void OnDataContextChanged(DependencyPropertyChangedEventArgs e)
    {
        switch (e.NewValue)
        {
            default:
                // Any non-ToolsPanelViewModel context, null included, empties the list and
                // detaches from the previous view model.
                FavouriteTools.Clear();
                if (_dataContext != null)
                {
                    _dataContext.FilteredFavouritesList.CollectionChanged -= OnFavouritesChanged;
                    _favouritesSubscription.Disposable = null;
                }

                break;
            case ToolsPanelViewModel vm:
                _dataContext = vm;
                // The more-tools entry is always added first; later inserts at index 1 and the
                // fill index in UpdateFavourites rely on it occupying slot 0.
                FavouriteTools.Add(vm.MoreToolsToolsPanelViewModel);
                foreach (var tool in vm.FilteredFavouritesList.Reverse()) FavouriteTools.Add(tool);

                var subscription = Observable
                    .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        x => vm.FilteredFavouritesList.CollectionChanged += x,
                        x => vm.FilteredFavouritesList.CollectionChanged -= x).Subscribe(e =>
                        OnFavouritesChanged(e.Sender, e.EventArgs));
                _favouritesSubscription.Disposable = subscription;

                // Ties the lifetime of the view's subscriptions and the new favourites
                // subscription to the view model.
                foreach (var item in _disposable) vm.ShouldDispose(item);
                vm.ShouldDispose(subscription);

                break;
        }
    }

    private void OnFavouritesChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                foreach (var item in e.NewItems?.OfType<ViewModelBase>() ?? [])
                    FavouriteTools.Insert(1, item);
                break;
            case NotifyCollectionChangedAction.Remove:
                foreach (var item in e.OldItems?.OfType<ViewModelBase>() ?? [])
                    FavouriteTools.Remove(item);
                break;
            // Reset, Replace and Move rebuild from just the more-tools entry; UpdateFavourites
            // below then refills from the filtered list.
            default:
                FavouriteTools.Clear();
                if (_dataContext != null)
                    FavouriteTools.Add(_dataContext.MoreToolsToolsPanelViewModel);
                break;
        }

        UpdateFavourites();
        FavouritesChanged?.Invoke();
    }

    #endregion

    private void UpdateFavourites()
    {
        if (_dataContext == null) return;

        // This is an item limit, not a pixel height, as computed by GetVisibleItemCount.
        var maxFavouritesHeight = GetVisibleItemCount();

        if (FavouriteTools.Count > maxFavouritesHeight)
        {
            do
            {
                FavouriteTools.RemoveAt(FavouriteTools.Count - 1);
            } while (FavouriteTools.Count > maxFavouritesHeight);

            // Rows needed to show every favourite at two per row plus one: 7 favourites give (7 /
            // 2 + 1) = 4 rows times RequestedHeight. It is set only when items had to be trimmed.
            FullHeight = (_dataContext.FilteredFavouritesList.Count / 2 + 1) *
                         ToolsPanelPresenterItem.RequestedHeight;

            return;
        }

        if (FavouriteTools.Count >= maxFavouritesHeight) return;

        // Count includes the more-tools entry, so Count - 1 favourites are already shown; nothing
        // is left to add.
        if (FavouriteTools.Count - 1 >= _dataContext.FilteredFavouritesList.Count) return;

        //Iterate through the new filtered list and add it to the favourite tools list
        var favouritesList = _dataContext.FilteredFavouritesList.Reverse().ToList();
        // Slot 0 is the more-tools entry, so the next favourite to show is at reversed index Count
        // - 1.
        var index = FavouriteTools.Count - 1;
        while (FavouriteTools.Count < maxFavouritesHeight && index < favouritesList.Count)
        {
            FavouriteTools.Add(favouritesList[index]);
            index += 1;
        }
    }
    
    private void OnToolsPanelSizeChanged(object sender, SizeChangedEventArgs e)
        => UpdateFavourites();

    public int GetVisibleItemCount()
    {
        // For example, ActualHeight 130 with RequestedHeight 40 gives floor(3.25) = 3 rows, so 6
        // items. A height under two rows still yields one row, so 2 items.
        var upQuadrant = Convert.ToInt32(Math.Floor(ActualHeight / ToolsPanelPresenterItem.RequestedHeight));
        return (upQuadrant <= 1 ? 1 : upQuadrant) * 2;
    }
}
