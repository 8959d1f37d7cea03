/*
 * Lays out a grid of viewport views and draggable splitter views on a canvas, keeping both in step
 * with a ViewportGridViewModel. When the data context changes, the old children and handlers are
 * removed, splitter views are added for both splitter collections, viewport views are added, and
 * everything is sized. Later collection changes add or remove the matching views, and each change
 * ends in FitChildrenToSize, which places every viewport between the splitters' AxisRatio
 * positions. Drag notifications from splitters move a shared GhostSplitter while dragging and
 * refit the viewports when the drag ends.
 */
using Converters;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Converters;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.FeatureFlagging;
using Velbebex.Services.Helpers;
using Velbebex.ViewModels.Viewports;
using GarraRio.Wpf.Helpers.Definitions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Point = System.Windows.Point;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.Wpf.Viewports.Grid;

internal sealed partial class ViewportGridView : Canvas
{
    /// <summary>
    /// Shared by all instances; its MainScheduler is used so that disposal notifications are
    /// handled on the UI thread.
    /// </summary>
    private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(StringTable.GetString(21275));

    /// <summary>
    /// Holds the Rx subscriptions for the current data context; it is cleared on every data context
    /// change and when the view model is disposed.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new CompositeDisposable();

    /// <summary>
    /// Source of MakeViewTopmostEvent, subscribed in HookEvents.
    /// </summary>
    private readonly IEventPublisher _eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>(StringTable.GetString(20908));

    /// <summary>
    /// Supplies the splitter thickness and the minimum viewport size used for margins and offsets.
    /// </summary>
    private readonly Dimensions _dimensions = new Dimensions();

    /// <summary>
    /// Scales the vertical margin of one splitter in utility grids; it comes from a feature flag
    /// and falls back to a table value when the flag does not parse as an int.
    /// </summary>
    private readonly int _widthMultiplier;

    /// <summary>
    /// Amount by which splitters and viewport edges are pulled back so they don't overlap, derived
    /// from the splitter thickness.
    /// </summary>
    private double SplitSizeOffset
    {
        get
        {
            return _dimensions.SplitterThickness / ValueTable.GetDouble(7);
        }
    }

    /// <summary>
    /// Truncates the actual size to whole units, so a canvas that has not been laid out yet reports
    /// an empty size.
    /// </summary>
    private Size CanvasSize
    {
        get
        {
            return new Size((int)base.ActualWidth, (int)base.ActualHeight);
        }
    }

    /// <summary>
    /// Last view model hooked up; it is kept so the next data context change can unhook its
    /// collection handlers.
    /// </summary>
    private ViewportGridViewModel? _dataContext;

    public ViewportGridView()
    {
        if (!int.TryParse(FeatureFlag.GetValue(FeatureName.ViewportGridWidthMultiplier), out _widthMultiplier))
        {
            _widthMultiplier = ValueTable.GetInt(13);
        }

        InitializeComponent();
        // Raises the ghost splitter above the other children so it stays visible while it is
        // dragged over viewports.
        Panel.SetZIndex(GhostSplitter, ValueTable.GetInt(15));
    }

    /// <summary>
    /// The scale factor is pushed first because the presentation source is only available once the
    /// canvas is loaded.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        OnDpiChanged();
        FitChildrenToSize();
    }

    /// <summary>
    /// Viewports and splitters are both placed in canvas units, so both must be recomputed whenever
    /// the canvas size changes.
    /// </summary>
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        FitChildrenToSize();
        RenderSplitters();
    }

    /// <summary>
    /// Order matters: the old view model's handlers and views are removed before the new one is
    /// read, so views from two grids are never mixed.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        _subscriptions.Clear();
        if (_dataContext != null)
        {
            _dataContext.Viewports.CollectionChanged -= OnCollectionChanged;
            _dataContext.HorizontalSplitters.CollectionChanged -= OnSplittersChanged;
            _dataContext.VerticalSplitters.CollectionChanged -= OnSplittersChanged;
            // Only views whose data context belongs to the old grid are removed; each collection
            // is snapshotted with ToArray before children are removed.
            RemoveViewports(base.Children.OfType<ViewportView>().Select((ViewportView x) => x.DataContext).ToArray());
            RemoveSplitters(OfTypeViewportGridSplitterViews().Select((ViewportGridSplitterView x) => x.DataContext).ToArray());
        }

        // With no new grid view model, trailing children are removed until only the leading ones
        // remain, so the canvas is emptied but the elements at the front of Children survive.
        if (sender == null || e.NewValue is not ViewportGridViewModel viewportGridViewModel)
        {
            while (base.Children.Count > ValueTable.GetInt(1))
            {
                base.Children.RemoveAt(ValueTable.GetInt(1));
            }

            return;
        }

        // Splitters are added before viewports are fitted because FitChildrenToSize reads the
        // splitter views' positions.
        _dataContext = viewportGridViewModel;
        ResizeSplitters();
        RenderViewports(_dataContext.Viewports.ToArray());
        FitChildrenToSize();
        // Handlers are attached last, so collection events cannot arrive while the initial views
        // are still being built.
        HookEvents();
    }

    private void HookEvents()
    {
        _dataContext.Viewports.CollectionChanged += OnCollectionChanged;
        _dataContext.HorizontalSplitters.CollectionChanged += OnSplittersChanged;
        _dataContext.VerticalSplitters.CollectionChanged += OnSplittersChanged;
        ObserveDisposal();
        _subscriptions.Add(_eventPublisher.GetEvent<MakeViewTopmostEvent>().Subscribe(HandleMakeViewTopmost));
    }

    private void ObserveDisposal()
    {
        // Disposal is observed on the main scheduler because HandleDisposal touches collection
        // handlers owned by the UI.
        _subscriptions.Add(_dataContext.WhenDisposing.ObserveOn(Synchronizer.MainScheduler).Subscribe(HandleDisposal));
    }

    /// <summary>
    /// Detaches this view from a disposed view model; the argument is not read.
    /// </summary>
    private void HandleDisposal(IDisposable disposable)
    {
        _dataContext.Viewports.CollectionChanged -= OnCollectionChanged;
        _dataContext.HorizontalSplitters.CollectionChanged -= OnSplittersChanged;
        _dataContext.VerticalSplitters.CollectionChanged -= OnSplittersChanged;
        _subscriptions.Clear();
    }

    /// <summary>
    /// Gives the leading edge of a slice: index 0 yields a fixed start value, other indices read
    /// the splitter position before them, and indices past the array yield the fixed end value.
    /// </summary>
    public static double GetValueAtIndex(int splitterIndex, double[] splitterPositions)
    {
        if (splitterIndex == 0)
        {
            return ValueTable.GetDouble(2);
        }

        int num = splitterIndex - ValueTable.GetInt(4);
        if (num <= splitterPositions.Length - ValueTable.GetInt(4))
        {
            return splitterPositions[num];
        }

        return ValueTable.GetDouble(3);
    }

    /// <summary>
    /// Gives the trailing edge of a slice that spans sliceIndex cells from splitterIndex; a span
    /// below the step value yields the end value directly, as does any index past the last
    /// splitter.
    /// </summary>
    public static double GetOffsetValue(int splitterIndex, int sliceIndex, double[] splitterPositions)
    {
        if (sliceIndex < ValueTable.GetInt(4))
        {
            return ValueTable.GetDouble(3);
        }

        int num = splitterIndex + (sliceIndex - ValueTable.GetInt(4));
        if (num <= splitterPositions.Length - ValueTable.GetInt(4))
        {
            return splitterPositions[num];
        }

        return ValueTable.GetDouble(3);
    }

    /// <summary>
    /// Adds splitter views for every splitter in both collections; on its own it does not remove
    /// any existing views.
    /// </summary>
    private void ResizeSplitters()
    {
        if (_dataContext == null)
        {
            return;
        }

        AppendSplitters(_dataContext.HorizontalSplitters.ToArray());
        AppendSplitters(_dataContext.VerticalSplitters.ToArray());
    }

    /// <summary>
    /// Snapshot, so callers may remove children while enumerating.
    /// </summary>
    private IEnumerable<ViewportGridSplitterView> OfTypeViewportGridSplitterViews()
    {
        return base.Children.OfType<ViewportGridSplitterView>().ToArray();
    }

    /// <summary>
    /// On Reset the collection's old items are not supplied, so every splitter view is removed and
    /// both collections are rebuilt from the view model.
    /// </summary>
    private void OnSplittersChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                AppendSplitters(e.NewItems);
                break;
            case NotifyCollectionChangedAction.Remove:
                RemoveSplitters(e.OldItems);
                break;
            case NotifyCollectionChangedAction.Reset:
                RemoveSplitters(OfTypeViewportGridSplitterViews().Select((ViewportGridSplitterView x) => x.DataContext).ToArray());
                ResizeSplitters();
                break;
        }

        FitChildrenToSize();
    }

    /// <summary>
    /// Removes splitter views whose view model is in splitterVms and detaches their drag handler;
    /// null or empty input, or a canvas without splitters, does nothing.
    /// </summary>
    private void RemoveSplitters(IEnumerable? splitterVms)
    {
        ViewportGridSplitterViewModel[]? source = splitterVms?.OfType<ViewportGridSplitterViewModel>().ToArray();
        ViewportGridSplitterView[] array = base.Children.OfType<ViewportGridSplitterView>().ToArray();
        if (source == null)
        {
            return;
        }

        if (source.Length < ValueTable.GetInt(4))
        {
            return;
        }

        if (array.Length < ValueTable.GetInt(4))
        {
            return;
        }

        // Walks the snapshot from the end toward the start; because it iterates a copy, removing
        // from Children doesn't shift the indices being read.
        for (int num = array.Length - ValueTable.GetInt(4); num >= ValueTable.GetInt(1); num -= ValueTable.GetInt(4))
        {
            ViewportGridSplitterView viewportGridSplitterView = array[num];
            if (viewportGridSplitterView.DataContext is ViewportGridSplitterViewModel item && source.Contains(item))
            {
                base.Children.Remove(viewportGridSplitterView);
                // Unsubscribing keeps a removed splitter from calling back into this canvas.
                viewportGridSplitterView.SplitterHandleChanged -= HandleDragCompleted;
            }
        }
    }

    /// <summary>
    /// Creates one splitter view per view model in splitterVms, ignoring items of other types, and
    /// subscribes to its drag notifications.
    /// </summary>
    private void AppendSplitters(IEnumerable? splitterVms)
    {
        ViewportGridSplitterViewModel[]? array = splitterVms?.OfType<ViewportGridSplitterViewModel>().ToArray();
        if (array == null || array.Length < ValueTable.GetInt(4))
        {
            return;
        }

        for (int i = ValueTable.GetInt(1); i < array.Length; i += ValueTable.GetInt(4))
        {
            ViewportGridSplitterViewModel viewportGridSplitterViewModel = array[i];
            ViewportGridSplitterView viewportGridSplitterView = new ViewportGridSplitterView
            {
                DataContext = viewportGridSplitterViewModel
            };
            base.Children.Add(viewportGridSplitterView);
            viewportGridSplitterView.SplitterHandleChanged += HandleDragCompleted;
        }
    }

    /// <summary>
    /// Recomputes each splitter's margins and canvas size before positioning it, since both depend
    /// on the current canvas size.
    /// </summary>
    private void RenderSplitters()
    {
        int upperIndex = ValueTable.GetInt(4);
        int lowerIndex = ValueTable.GetInt(3);
        foreach (ViewportGridSplitterView splitter in OfTypeViewportGridSplitterViews())
        {
            splitter.UpperMargin = ReadViewportSplitterPosition(splitter, upperIndex);
            splitter.LowerMargin = ReadViewportSplitterPosition(splitter, lowerIndex);
            splitter.SetViewportSize(CanvasSize);
            MoveSplitter(splitter);
        }
    }

    /// <summary>
    /// Places a splitter at the canvas point computed from its AxisRatio.
    /// </summary>
    private void MoveSplitter(ViewportGridSplitterView splitter)
    {
        Point p = CalculateSplitterPosition(splitter);
        RelocateOnCanvas(splitter, p);
    }

    /// <summary>
    /// Drives the drag lifecycle: at First the ghost appears over the splitter, intermediate states
    /// move the ghost, and at Ghost or Last the viewports are refitted and the real splitter is
    /// moved to its new position.
    /// </summary>
    private void HandleDragCompleted(object sender, SplitterDragRoutedEventArgs e)
    {
        ViewportGridSplitterView splitter = e.SplitterView;
        switch (e.HandleState)
        {
            // Lifts the dragged splitter and shows the ghost with matching orientation and length.
            case SplitterHandleState.First:
                Panel.SetZIndex(splitter, ValueTable.GetInt(3));
                RelocateOnCanvas(splitter);
                break;
            // Ending the ghost phase lowers the splitter again and hides the ghost before
            // refitting.
            case SplitterHandleState.Ghost:
                Panel.SetZIndex(splitter, ValueTable.GetInt(1));
                GhostSplitter.Visibility = System.Windows.Visibility.Hidden;
                FitChildrenToSize();
                MoveSplitter(splitter);
                break;
            // Refits viewports and moves the splitter without changing the ghost or z-index.
            case SplitterHandleState.Last:
                FitChildrenToSize();
                MoveSplitter(splitter);
                break;
            // Any other state only moves the ghost, recomputed from the splitter's current
            // AxisRatio.
            default:
                {
                    Point p = CalculateSplitterPosition(splitter);
                    RelocateOnCanvas(GhostSplitter, p);
                    break;
                }
        }
    }

    /// <summary>
    /// Reacts only when the event names this canvas's own view model; the window is restored if
    /// minimized and then activated.
    /// </summary>
    private void HandleMakeViewTopmost(MakeViewTopmostEvent e)
    {
        if (!(_dataContext == e.ViewToBeMadeTopmost))
        {
            return;
        }

        Window window = VisualTreeQueries.FindAncestor<Window>(this);
        if (window.WindowState == System.Windows.WindowState.Minimized)
        {
            window.WindowState = System.Windows.WindowState.Normal;
        }

        window.Activate();
    }

    /// <summary>
    /// Prepares the ghost for a drag: a horizontal splitter sits along x, so its ghost spans the
    /// canvas height, otherwise it spans the width.
    /// </summary>
    private void RelocateOnCanvas(ViewportGridSplitterView splitter)
    {
        Point p = CalculateSplitterPosition(splitter);
        GhostSplitter.IsHorizontal = splitter.IsHorizontal;
        GhostSplitter.Length = (splitter.IsHorizontal ? CanvasSize.Height : CanvasSize.Width);
        RelocateOnCanvas(GhostSplitter, p);
        GhostSplitter.Visibility = System.Windows.Visibility.Visible;
    }

    /// <summary>
    /// Converts the splitter's AxisRatio to a canvas offset along the width for horizontal
    /// splitters or the height otherwise; the other coordinate stays at the fixed start value.
    /// </summary>
    private Point CalculateSplitterPosition(ViewportGridSplitterView splitterView)
    {
        bool isHorizontal = splitterView.IsHorizontal;
        int canvasLength = (isHorizontal ? CanvasSize.Width : CanvasSize.Height);
        // ViewportSizeConverter.Map scales the ratio against the canvas length on the splitter's
        // axis.
        double splitterOffset = ViewportSizeConverter.Map(ValueTable.GetDouble(3), canvasLength, splitterView.AxisRatio);
        double x = (isHorizontal ? splitterOffset : ValueTable.GetDouble(2));
        double y = (isHorizontal ? ValueTable.GetDouble(2) : splitterOffset);
        if (isHorizontal)
        {
            x -= SplitSizeOffset;
        }
        else
        {
            y -= SplitSizeOffset;
        }

        return new Point(x, y);
    }

    /// <summary>
    /// Moves any canvas child by setting its attached Left and Top.
    /// </summary>
    private static void RelocateOnCanvas(UIElement elem, Point p)
    {
        Canvas.SetLeft(elem, p.X);
        Canvas.SetTop(elem, p.Y);
    }

    /// <summary>
    /// Mirrors the viewport collection; as with splitters, Reset supplies no old items, so all
    /// viewport views are rebuilt from the view model.
    /// </summary>
    private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                RenderViewports(e.NewItems);
                break;
            case NotifyCollectionChangedAction.Remove:
                RemoveViewports(e.OldItems);
                break;
            case NotifyCollectionChangedAction.Reset:
                RemoveViewports(base.Children.OfType<ViewportView>().Select((ViewportView x) => x.DataContext).ToArray());
                RenderViewports(_dataContext.Viewports.ToArray());
                break;
        }

        FitChildrenToSize();
    }

    /// <summary>
    /// Adds a view for each view model in viewportVms, skipping items of other types, and puts it
    /// at a fixed z-index so the raised ghost stays above viewports.
    /// </summary>
    private void RenderViewports(IEnumerable? viewportVms)
    {
        ViewportViewModel[]? viewModels = viewportVms?.OfType<ViewportViewModel>().ToArray();
        if (viewModels == null || viewModels.Length < ValueTable.GetInt(4))
        {
            return;
        }

        ViewportView[] views = viewModels.Select((ViewportViewModel datacontext) => new ViewportView
        {
            DataContext = datacontext
        }).ToArray();
        for (int i = ValueTable.GetInt(1); i < views.Length; i += ValueTable.GetInt(4))
        {
            ViewportView viewportView = views[i];
            base.Children.Add(viewportView);
            Panel.SetZIndex(viewportView, ValueTable.GetInt(4));
        }

        // New views receive the current scale factor through the view model right away rather than
        // waiting for a DPI change.
        OnDpiChanged();
    }

    /// <summary>
    /// Does nothing before layout (empty canvas size) or when there are no viewports; otherwise
    /// every viewport view is resized.
    /// </summary>
    private void FitChildrenToSize()
    {
        ViewportView[] array = base.Children.OfType<ViewportView>().ToArray();
        if (CanvasSize.IsEmpty || array.Length < ValueTable.GetInt(4))
        {
            return;
        }

        for (int i = ValueTable.GetInt(1); i < array.Length; i += ValueTable.GetInt(4))
        {
            ResizeToViewport(array[i]);
        }
    }

    /// <summary>
    /// Places one viewport: its Location and Span pick edge ratios from the splitter positions,
    /// these are mapped to canvas units, and each side next to a draggable splitter is inset so the
    /// viewport clears the splitter.
    /// </summary>
    private void ResizeToViewport(ViewportView fitted)
    {
        ViewportGridSplitterView[] source = base.Children.OfType<ViewportGridSplitterView>().ToArray();
        // Horizontal splitters give the x edges (left and right); the remaining splitters give the
        // y edges (top and bottom).
        double[] splitterPositions = source
            .Where((ViewportGridSplitterView x) => x.IsHorizontal)
            .Select((ViewportGridSplitterView x) => x.AxisRatio)
            .ToArray();
        double[] splitterPositions2 = source
            .Where((ViewportGridSplitterView x) => (x.IsHorizontal ? 1 : 0) == ValueTable.GetInt(1))
            .Select((ViewportGridSplitterView x) => x.AxisRatio)
            .ToArray();
        Velbebex.Common.Types.Drawing.Point lm = fitted.Location;
        Size ll = fitted.Span;
        // Rows and columns of all viewports plus the indices of draggable splitters let the helper
        // decide whether a splitter borders this viewport on each side.
        int[] rowsOfViewports = base.Children.OfType<ViewportView>().Select((ViewportView x) => x.Location.Y).ToArray();
        int[] columnsOfViewports = base.Children.OfType<ViewportView>().Select((ViewportView x) => x.Location.X).ToArray();
        int[] draggableVerticalSplitters = _dataContext.VerticalSplitters.Where((ViewportGridSplitterViewModel x) => x.CanDrag).Select((ViewportGridSplitterViewModel x) => x.Index).ToArray();
        int[] draggableHorizontalSplitters = _dataContext.HorizontalSplitters.Where((ViewportGridSplitterViewModel x) => x.CanDrag).Select((ViewportGridSplitterViewModel x) => x.Index).ToArray();
        Velbebex.Common.Types.Drawing.Point viewport = fitted.Location;
        bool isSplitAbove = ViewportSplitterHelper.IsSplitterAbove(viewport.Y, rowsOfViewports, draggableVerticalSplitters);
        viewport = fitted.Location;
        bool isSplitBelow = ViewportSplitterHelper.IsSplitterBelow(viewport.Y, rowsOfViewports, draggableVerticalSplitters);
        viewport = fitted.Location;
        bool isSplitLeft = ViewportSplitterHelper.IsSplitterToLeft(viewport.X, columnsOfViewports, draggableHorizontalSplitters);
        viewport = fitted.Location;
        bool isSplitRight = ViewportSplitterHelper.IsSplitterToRight(viewport.X, columnsOfViewports, draggableHorizontalSplitters);
        // Right and bottom are capped at the end value and left and top are floored at the start
        // value, so a viewport never extends past the canvas.
        double right = Math.Min(GetOffsetValue(lm.X, ll.Width, splitterPositions), ValueTable.GetDouble(3));
        double left = Math.Max(GetValueAtIndex(lm.X, splitterPositions), ValueTable.GetDouble(2));
        double top = Math.Max(GetValueAtIndex(lm.Y, splitterPositions2), ValueTable.GetDouble(2));
        double bottom = Math.Min(GetOffsetValue(lm.Y, ll.Height, splitterPositions2), ValueTable.GetDouble(3));
        double canvasLeft = ViewportSizeConverter.Map(ValueTable.GetDouble(3), CanvasSize.Width, left);
        double canvasTop = ViewportSizeConverter.Map(ValueTable.GetDouble(3), CanvasSize.Height, top);
        double canvasWidth = ViewportSizeConverter.Map(ValueTable.GetDouble(3), CanvasSize.Width, right - left);
        double canvasHeight = ViewportSizeConverter.Map(ValueTable.GetDouble(3), CanvasSize.Height, bottom - top);
        // Only the left and top shift the position; the right and bottom are handled by shrinking
        // the size below.
        double leftOffset = (isSplitLeft ? SplitSizeOffset : ValueTable.GetDouble(2));
        double topOffset = (isSplitAbove ? SplitSizeOffset : ValueTable.GetDouble(2));
        Canvas.SetLeft(fitted, canvasLeft + leftOffset);
        Canvas.SetTop(fitted, canvasTop + topOffset);
        double heightAdjustment = ValueTable.GetDouble(2);
        double widthAdjustment = ValueTable.GetDouble(2);
        // Each bordering splitter shrinks the size by one SplitSizeOffset; for example, a viewport
        // with splitters both above and below loses two offsets of height.
        if (isSplitAbove)
        {
            heightAdjustment -= SplitSizeOffset;
        }

        if (isSplitBelow)
        {
            heightAdjustment -= SplitSizeOffset;
        }

        if (isSplitLeft)
        {
            widthAdjustment -= SplitSizeOffset;
        }

        if (isSplitRight)
        {
            widthAdjustment -= SplitSizeOffset;
        }

        // Abs keeps the assigned size non-negative when the adjustments exceed a very small mapped
        // size.
        fitted.Width = Math.Abs(canvasWidth + widthAdjustment);
        fitted.Height = Math.Abs(canvasHeight + heightAdjustment);
    }

    /// <summary>
    /// Removes viewport views whose view model is in viewportVms; like RemoveSplitters it walks a
    /// snapshot backwards and ignores null or empty input.
    /// </summary>
    private void RemoveViewports(IEnumerable? viewportVms)
    {
        ViewportViewModel[]? source = viewportVms?.OfType<ViewportViewModel>().ToArray();
        ViewportView[] array = base.Children.OfType<ViewportView>().ToArray();
        if (source == null)
        {
            return;
        }

        if (source.Length < ValueTable.GetInt(4))
        {
            return;
        }

        if (array.Length < ValueTable.GetInt(4))
        {
            return;
        }

        for (int num = array.Length - ValueTable.GetInt(4); num >= ValueTable.GetInt(1); num -= ValueTable.GetInt(4))
        {
            ViewportView viewportView = array[num];
            if (viewportView.DataContext is ViewportViewModel item && source.Contains(item))
            {
                base.Children.Remove(viewportView);
            }
        }
    }

    /// <summary>
    /// Gives a splitter's margin: non-horizontal splitters use the minimum viewport height plus the
    /// splitter thickness, and horizontal ones the minimum width.
    /// </summary>
    private double ReadViewportSplitterPosition(ViewportGridSplitterView splitter, int splitterIndex)
    {
        int num = (splitter.DataContext as ViewportGridSplitterViewModel).Index;
        System.Windows.Size minViewportSize = _dimensions.MinViewportSize;
        double verticalMargin = minViewportSize.Height + _dimensions.SplitterThickness;
        double horizontalMargin = minViewportSize.Width;
        // In a utility grid, only the splitter whose Index equals splitterIndex has its margin
        // multiplied; with height 100, thickness 4 and multiplier 3 it becomes 312.
        if (_dataContext.IsUtilityViewportGrid && num == splitterIndex)
        {
            verticalMargin *= _widthMultiplier;
        }

        if (!splitter.IsHorizontal)
        {
            return verticalMargin;
        }

        return horizontalMargin;
    }

    /// <summary>
    /// WPF raises this override when the monitor DPI changes, and the new scale is forwarded to the
    /// view model.
    /// </summary>
    protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
    {
        base.OnDpiChanged(oldDpi, newDpi);
        OnDpiChanged();
    }

    /// <summary>
    /// Reads the device transform's x (M11) and y (M22) scale factors and passes them to the view
    /// model; it returns early when the canvas has no presentation source, as before loading.
    /// </summary>
    private void OnDpiChanged()
    {
        PresentationSource presentationSource = PresentationSource.FromVisual(this);
        if (presentationSource == null)
        {
            return;
        }

        // Without a composition target, a fixed table value is used for both factors.
        double m = ((presentationSource.CompositionTarget != null) ? presentationSource.CompositionTarget.TransformToDevice.M11 : ValueTable.GetDouble(3));
        double m2 = ((presentationSource.CompositionTarget != null) ? presentationSource.CompositionTarget.TransformToDevice.M22 : ValueTable.GetDouble(3));
        _dataContext?.SetScaleFactor(m, m2);
    }
}
