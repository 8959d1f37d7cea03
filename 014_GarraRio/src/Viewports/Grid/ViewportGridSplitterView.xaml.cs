using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Converters;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Converters;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.Wpf.Viewports.Grid;
using Velbebex.ViewModels.Viewports;

internal sealed partial class ViewportGridSplitterView : UserControl
{
    /// <summary>
    /// Tunnel routing sends the event from the root down to this control, so ancestors see it
    /// before handlers on this control.
    /// </summary>
    public static readonly RoutedEvent SplitterHandleChangedEvent =
        EventManager.RegisterRoutedEvent( StringTable.GetString( 21345 ),
            RoutingStrategy.Tunnel, typeof( SplitterHandleChangedHandler ),
            typeof( ViewportGridSplitterView ) );

    public delegate void SplitterHandleChangedHandler( object sender,
        SplitterDragRoutedEventArgs e );

    private Size _gridSize;
    private ViewportGridSplitterViewModel _viewModel;
    private Point? _lastMouseDragPos;
    private double _axisRatio;
    private bool _isDragging;
    private double _valueUpper;
    private double _valueLower;
    private bool _isHandlePressed;
    private TouchDevice _touchDevice;
    private Point? _lastTouchDragPos;
    private double _upperMargin;
    private double _lowerMargin;
    public bool IsHorizontal { get; private set; }
    public double AxisRatio
    {
        get => _axisRatio;
        private set
        {
            _axisRatio = value;
            // Every assignment raises the routed event: Drag while the handle is pressed,
            // otherwise Normal.
            OnSplitPositionChanged( value, _isHandlePressed
                ? SplitterHandleState.Drag
                : SplitterHandleState.Normal );
        }
    }
    public double UpperMargin
    {
        get => _upperMargin;
        set => _upperMargin = value;
    }
    public double LowerMargin
    {
        get => _lowerMargin;
        set => _lowerMargin = value;
    }
    private readonly CompositeDisposable _disposables = new ();
    private readonly ISynchronizer _sync =
        VelbebexIoC.Default.Resolve<ISynchronizer>( StringTable.GetString( 21013 ) );

    public ViewportGridSplitterView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// Occurs whenever the splitter ratio or the state of the splitter handle
    /// changes.
    /// </summary>
    public event SplitterHandleChangedHandler SplitterHandleChanged
    {
        add => AddHandler( SplitterHandleChangedEvent, value );
        remove => RemoveHandler( SplitterHandleChangedEvent, value );
    }

    /// <summary>
    /// Called whenever the view's DataContext changes.
    /// </summary>
    private void OnDataContextChanged( object sender,
        DependencyPropertyChangedEventArgs e )
    {
        // Any other DataContext, including null, leaves the previous view model and cached values
        // in place.
        if ( !( e.NewValue is ViewportGridSplitterViewModel viewModel ) )
        {
            return;
        }

        _viewModel = viewModel;

        // Take the current values from the view model.
        IsHorizontal = _viewModel.IsHorizontal;
        AxisRatio = _viewModel.AxisRatioValue;
        _valueUpper = _viewModel.UpperValue;
        _valueLower = _viewModel.LowerValue;

        // Keep the values up to date and remove each binding when the view model
        // is disposed.
        var axisRatioSubscription = _viewModel.AttachMethodUp(
            () => viewModel.AxisRatioValue, UpdateRatio );
        // Each binding is disposed on the main scheduler when the view model that created it
        // reports disposal.
        _disposables.Add( viewModel.WhenDisposing.ObserveOn( _sync.MainScheduler )
            .Subscribe( _ => axisRatioSubscription.Dispose() ) );

        var upperValueSubscription = _viewModel.AttachMethodUp(
            () => viewModel.UpperValue, val => _valueUpper = val );
        _disposables.Add( viewModel.WhenDisposing.ObserveOn( _sync.MainScheduler )
            .Subscribe( _ => upperValueSubscription.Dispose() ) );

        var lowerValueSubscription = _viewModel.AttachMethodUp(
            () => viewModel.LowerValue, val => _valueLower = val );
        _disposables.Add( viewModel.WhenDisposing.ObserveOn( _sync.MainScheduler )
            .Subscribe( _ => lowerValueSubscription.Dispose() ) );
    }

    #region viewmodel bindings - AxisRatioValue is set when the splitter is moved
    private void UpdateRatio( double val )
    {
        AxisRatio = val;
        if ( !_isDragging )
        {
            // Outside a drag, a view model update raises Normal from the setter and then Moved.
            OnSplitPositionChanged( AxisRatio, SplitterHandleState.Moved );
        }
    }
    #endregion

    private void OnHandleMouseUp( object sender, MouseButtonEventArgs e )
    {
        e.Handled = true;
        // Mouse events promoted from a stylus or touch are ignored here; touch is handled by the
        // touch handlers. The event is still marked handled.
        if ( ( e.StylusDevice != null )
            || !( sender is UIElement handle ) )
        {
            return;
        }

        Mouse.Capture( null );
        EndDragging();
    }

    private void OnHandleMouseDown( object sender, MouseButtonEventArgs e )
    {
        if ( ( e.StylusDevice != null )
            || !( sender is UIElement handle )
            || _lastMouseDragPos != null )
        {
            return;
        }

        // Grab the position of the initial press and hold.
        Mouse.Capture( this );
        BeginDragging( e.GetPosition( handle ) );
    }

    /// <summary>
    /// Horizontal splitters move along X, e.g. from (10,5) to (25,9) gives 15; vertical ones use Y.
    /// </summary>
    private static double CalculateDelta( bool isHorizontal, Point lastPos,
        Point pos ) => isHorizontal ? pos.X - lastPos.X : pos.Y - lastPos.Y;

    private void OnHandleMouseMove( object sender, MouseEventArgs e )
    {
        // Only handle mouse (not stylus) drags with the left button pressed.
        if ( ( e.StylusDevice != null )
            || !( sender is UIElement handle )
            || ( e.LeftButton != MouseButtonState.Pressed )
            || _lastMouseDragPos == null )
        {
            return;
        }

        // Just get the canvas dimensions to use for the final point position.
        var parent = VisualTreeQueries.FindAncestor<Canvas>( this );
        // Without a Canvas ancestor there is no reference frame, so the move is ignored.
        if ( parent == null )
        {
            return;
        }

        // Move any split position (if enabled) when mouse moves
        var curPos = e.GetPosition( parent );
        UpdateSplitPosition( curPos );
    }

    /// <summary>
    /// Update the size of the splitters underlying canvas so that positions can
    /// be calculated.
    /// </summary>
    public void SetViewportSize( Size gridSize )
    {
        _gridSize = gridSize;
        // Requires a view model. A horizontal splitter moves along X, so it spans the grid's
        // height.
        Splitter.Length = _viewModel.IsHorizontal
            ? gridSize.Height
            : gridSize.Width;
    }

    #region splitter events
    private void OnSplitPositionChanged( double ratioValue, SplitterHandleState state )
    {
        var splitEvt = new SplitterDragRoutedEventArgs( SplitterHandleChangedEvent,
            this, ratioValue, state );
        RaiseEvent( splitEvt );
    }
    #endregion

    private void OnTouchDown( object sender, TouchEventArgs e )
    {
        // If we previously have subscribed to handlers, unsubscribe first
        if ( _touchDevice != null )
        {
            _touchDevice.Deactivated -= OnTouchDeactivated;
            _touchDevice.Updated -= OnTouchUpdated;
        }

        // Only perform touch if not currently processing mouse...
        if ( !( sender is UIElement handle )
            || ( _lastMouseDragPos != null ) )
        {
            return;
        }

        // Mark the event handled so Mouse events aren't also raised.
        e.Handled = true;

        _touchDevice = e.TouchDevice;

        _touchDevice.Deactivated += OnTouchDeactivated;
        _touchDevice.Updated += OnTouchUpdated;

        // Grab the position of the initial press and hold.
        BeginDragging( e.GetTouchPoint( handle ).Position );
    }

    private void OnTouchUpdated( object sender, EventArgs e )
    {
        // Nothing to do unless a touch drag is in progress.
        if ( ( _touchDevice == null )
            || _lastMouseDragPos == null )
        {
            return;
        }

        // Just get the canvas dimensions to use for the final point position.
        var parent = VisualTreeQueries.FindAncestor<Canvas>( this );
        if ( parent == null )
        {
            return;
        }

        // De-dup value updated events.
        var curPos = _touchDevice.GetTouchPoint( parent ).Position;
        // The first update compares against null and always passes.
        if ( curPos.Equals( _lastTouchDragPos ) )
        {
            return;
        }

        _lastTouchDragPos = curPos;

        // Move any split position (if enabled) when touch moves
        UpdateSplitPosition( curPos );
    }

    private void OnTouchDeactivated( object sender, EventArgs e )
    {
        if ( _touchDevice != null )
        {
            _touchDevice.Deactivated -= OnTouchDeactivated;
            _touchDevice.Updated -= OnTouchUpdated;
        }

        EndDragging();
    }

    /// <summary>
    /// Ensure this gets the next input event to end touch handling
    /// </summary>
    private void OnTouchMove( object sender, TouchEventArgs e )
    {
        // Handling the move keeps touch input routed to this control until the device deactivates.
        e.Handled = true;
    }

    private void BeginDragging( Point point )
    {
        _isHandlePressed = true;
        // This press point is never updated during the drag, so each move measures its delta from
        // the press, not from the previous move. A non-null value also marks a drag in progress
        // for both mouse and touch.
        _lastMouseDragPos = point;
        _isDragging = true;
        OnSplitPositionChanged( AxisRatio, SplitterHandleState.Pressed );
    }

    private static double MapSize( bool hasHorizontal, Size gridSize,
        double darkPixelSize, Point lastDragPos, Point curPos )
    {
        var newSize = ViewportSizeConverter.Map(
            hasHorizontal
                ? gridSize.Width
                : gridSize.Height, darkPixelSize,
            CalculateDelta( hasHorizontal, lastDragPos, curPos ) );
        return newSize;
    }

    /// <summary>
    /// Assumes that the new position is a value relative to the parent control
    /// that this grid splitter is contained within.
    ///
    /// The new ratio is kept between the lower and upper values, offset by the
    /// lower and upper margins.
    /// </summary>
    private void UpdateSplitPosition( Point curPos )
    {
        // Get the difference between where the pointer is now, and where it was last.
        var newSize = MapSize( _viewModel.IsHorizontal, _gridSize,
            ValueTable.GetDouble( 3 ), _lastMouseDragPos.Value, curPos );
        // Margins are in the grid's units and become fractions of its extent along the drag axis,
        // e.g. UpperMargin 40 with width 800 gives 0.05. SetViewportSize must run first; a zero
        // extent gives an infinite or NaN ratio.
        var upperLockRatio = _viewModel.IsHorizontal
            ? UpperMargin / _gridSize.Width
            : UpperMargin / _gridSize.Height;
        var lowerLockRatio = _viewModel.IsHorizontal
            ? LowerMargin / _gridSize.Width
            : LowerMargin / _gridSize.Height;

        // Keep the ratio between the respective splitters
        newSize = Math.Max( _valueLower + lowerLockRatio,
            Math.Min( _valueUpper - upperLockRatio, newSize ) );

        // User manual set mode
        _viewModel.UserSetRatioManually.Execute( null );
        _viewModel.AxisRatioValue = newSize;
    }

    private void EndDragging()
    {
        // Clear the last press value
        _isHandlePressed = false;
        _lastMouseDragPos = null;
        _isDragging = false;

        OnSplitPositionChanged( AxisRatio, SplitterHandleState.Normal );
    }
}
