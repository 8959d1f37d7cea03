using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Converters;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.Layouts;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.Controls;

internal sealed partial class FloatingContainer
{
    /// <summary>
    /// Subtracted from TopMargin to give the highest point a drag may move the top to, which is
    /// never negative. For example, TopMargin 30 lets the top go up to 25.
    /// </summary>
    const int TopMarginOffset = 5;
    /// <summary>
    /// Read from a shared table. Throughout, _x and _y count as a stored position only while they
    /// are greater than Unset.
    /// </summary>
    static readonly double Origin = ValueTable.GetDouble(2);
    static readonly double Unset = ValueTable.GetDouble(26);
    static readonly double MinimumBodyExtent = ValueTable.GetDouble(3);
    static readonly double FullOpacity = ValueTable.GetDouble(3);
    static readonly double TouchDeviceRestTolerance = ValueTable.GetDouble(8);
    static readonly double SizeChangeThreshold = ValueTable.GetDouble(61);
    static readonly int TouchInitTimeout = ValueTable.GetInt(33);
    static readonly int DoubleTapTime = ValueTable.GetInt(179);

    /// <summary>
    /// The element the container sits in. Moves and resizes are clamped to its ActualWidth and
    /// ActualHeight, and its SizeChanged is hooked while it is the parent.
    /// </summary>
    FrameworkElement _parent;
    bool _isMouseOverTitle;
    /// <summary>
    /// Pointer position within the title at the press; DoMove keeps this point under the pointer.
    /// </summary>
    double _grabX;
    double _grabY;
    /// <summary>
    /// The part of a thumb drag that a limit swallowed. While a later delta is smaller in
    /// magnitude, the delta is only recorded and the size is left alone.
    /// </summary>
    double _horizontalOverflow;
    double _verticalOverflow;
    /// <summary>
    /// True between a thumb's DragStarted and DragCompleted. It stops OnRenderSizeChanged from
    /// moving the container while the resize methods place it.
    /// </summary>
    bool _isResizing;
    /// <summary>
    /// Body size to put back when leaving the collapsed state; every resize also updates it.
    /// </summary>
    double bodyPreviousWidth;
    double bodyPreviousHeight;
    /// <summary>
    /// Position left by the last drag or left-edge resize, and Unset until then. AnchoredMargin
    /// prefers it over the margin it is given.
    /// </summary>
    double _x;
    double _y;
    /// <summary>
    /// The touch device being tracked for a drag; only one is tracked at a time.
    /// </summary>
    TouchDevice _touchDevice;
    Point _touchDeviceStartingPosition;
    /// <summary>
    /// Timestamp in milliseconds of the last touch-down, used for double-tap detection.
    /// </summary>
    int _timestamp;

    #region properties

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>The title.</value>
    public string Title
    {
        get => (string) GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance has title bar.
    /// </summary>
    /// <value><c>true</c> if this instance has title bar; otherwise, <c>false</c>.</value>
    public bool HasTitleBar
    {
        get => (bool) GetValue(HasTitleBarProperty);
        set => SetValue(HasTitleBarProperty, value);
    }

    /// <summary>
    /// Gets or sets the body.
    /// </summary>
    /// <value>The body.</value>
    public FrameworkElement Body
    {
        get => (FrameworkElement) GetValue(BodyProperty);
        set => SetValue(BodyProperty, value);
    }

    /// <summary>
    /// Each registration builds a lambda to the getter only to read the property name, so renaming
    /// the CLR property renames the dependency property. GetMethod must find the getter by that
    /// name, or type initialization fails.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Property(parameterExpression, typeof(FloatingContainer)
            .GetMethod("get_Title")!), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(string), typeof(FloatingContainer)));

    /// <summary>
    /// Value-type getters are wrapped in a conversion to object to fit Func&lt;FloatingContainer,
    /// object&gt;; reference types need none.
    /// </summary>
    public static readonly DependencyProperty HasTitleBarProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_HasTitleBar")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    public static readonly DependencyProperty BodyProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_Body")!), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(FrameworkElement), typeof(FloatingContainer)));

    /// <summary>
    /// Allow to minimize the container.
    /// </summary>
    /// <value><c>true</c> if this instance can minimize; otherwise, <c>false</c>.</value>
    public bool CanMinimize
    {
        get => (bool) GetValue(CanMinimizeProperty);
        // Logic in these CLR setters runs only for assignments from code. Bindings, styles and
        // XAML attributes set the dependency property directly and skip it.
        set
        {
            // Turning minimizing off through this setter leaves the minimized state first.
            if (value is false)
            {
                if (IsMinimized)
                    IsMinimized = false;
            }

            SetValue(CanMinimizeProperty, value);
        }
    }

    public static readonly DependencyProperty CanMinimizeProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_CanMinimize")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets a value indicating whether this instance is minimized.
    /// </summary>
    /// <value><c>true</c> if this instance is minimized; otherwise, <c>false</c>.</value>
    public bool IsMinimized
    {
        get => (bool) GetValue(IsMinimizedProperty);
        set
        {
            // Minimized is raised only when the value goes from false to true; setting true again
            // raises nothing.
            var hasChanged = (bool) GetValue(IsMinimizedProperty) == value;
            SetValue(IsMinimizedProperty, value);
            if (hasChanged is false)
                if (value is true)
                    OnMinimized();
        }
    }

    public static readonly DependencyProperty IsMinimizedProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_IsMinimized")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// With direct routing, only handlers on this element receive the event; it does not bubble.
    /// </summary>
    public static readonly RoutedEvent MinimizedEvent = EventManager.RegisterRoutedEvent("Minimized", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(FloatingContainer));

    /// <summary>
    /// Occurs when [minimized].
    /// </summary>
    public event RoutedEventHandler Minimized
    {
        add => AddHandler(MinimizedEvent, value);
        remove => RemoveHandler(MinimizedEvent, value);
    }

    /// <summary>
    /// Called when [minimized].
    /// </summary>
    void OnMinimized() => RaiseEvent(new RoutedEventArgs(MinimizedEvent));

    /// <summary>
    /// Gets a value indicating whether this instance can restore.
    /// </summary>
    /// <value><c>true</c> if this instance can restore; otherwise, <c>false</c>.</value>
    public bool CanRestore => (bool) GetValue(CanMinimizeProperty) || (bool) GetValue(CanCollapseProperty);

    /// <summary>
    /// Gets or sets a value indicating whether this instance is restored.
    /// </summary>
    /// <value><c>true</c> if this instance is restored; otherwise, <c>false</c>.</value>
    public bool IsRestored
    {
        get => (bool) GetValue(IsRestoredProperty);
        set
        {
            // Restored is raised only on a change from false to true.
            var hasChanged = (bool) GetValue(IsRestoredProperty) == value;
            SetValue(IsRestoredProperty, value);
            if (hasChanged is false)
                if (value is true)
                    OnRestored();
        }
    }

    public static readonly DependencyProperty IsRestoredProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_IsRestored")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    public static readonly RoutedEvent RestoredEvent = EventManager.RegisterRoutedEvent("Restored", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(FloatingContainer));

    /// <summary>
    /// Occurs when [restored].
    /// </summary>
    public event RoutedEventHandler Restored
    {
        add => AddHandler(RestoredEvent, value);
        remove => RemoveHandler(RestoredEvent, value);
    }

    /// <summary>
    /// Called when [restored].
    /// </summary>
    void OnRestored() => RaiseEvent(new RoutedEventArgs(RestoredEvent));

    /// <summary>
    /// Allow to collapse the body
    /// </summary>
    /// <value><c>true</c> if this instance can collapse; otherwise, <c>false</c>.</value>
    public bool CanCollapse
    {
        get => (bool) GetValue(CanCollapseProperty);
        set
        {
            // Turning collapsing off clears only the flag; only Minimize and Restore put back the
            // saved body size.
            if (value is false)
            {
                if (IsCollapsed)
                    IsCollapsed = false;
            }

            SetValue(CanCollapseProperty, value);
        }
    }

    public static readonly DependencyProperty CanCollapseProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_CanCollapse")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets a value indicating whether this instance is collapsed.
    /// </summary>
    /// <value><c>true</c> if this instance is collapsed; otherwise, <c>false</c>.</value>
    public bool IsCollapsed
    {
        get => (bool) GetValue(IsCollapsedProperty);
        set
        {
            // Collapsed is raised only on a change from false to true.
            var hasChanged = (bool) GetValue(IsCollapsedProperty) == value;
            SetValue(IsCollapsedProperty, value);
            if (hasChanged is false)
                if (value is true)
                    OnCollapsed();
        }
    }

    public static readonly DependencyProperty IsCollapsedProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_IsCollapsed")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    public static readonly RoutedEvent CollapsedEvent = EventManager.RegisterRoutedEvent("Collapsed", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(FloatingContainer));

    /// <summary>
    /// Occurs when [collapsed].
    /// </summary>
    public event RoutedEventHandler Collapsed
    {
        add => AddHandler(CollapsedEvent, value);
        remove => RemoveHandler(CollapsedEvent, value);
    }

    /// <summary>
    /// Called when [collapsed].
    /// </summary>
    void OnCollapsed() => RaiseEvent(new RoutedEventArgs(CollapsedEvent));

    public static readonly RoutedEvent OpenedEvent = EventManager.RegisterRoutedEvent("Opened", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(FloatingContainer));

    /// <summary>
    /// Occurs when [opened].
    /// </summary>
    public event RoutedEventHandler Opened
    {
        add => AddHandler(OpenedEvent, value);
        remove => RemoveHandler(OpenedEvent, value);
    }

    /// <summary>
    /// Called when [opened].
    /// </summary>
    void OnOpened() => RaiseEvent(new RoutedEventArgs(OpenedEvent));

    public static DependencyProperty CloseCommandProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_CloseCommand")!), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(ICommand), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the close command.
    /// </summary>
    /// <value>The close command.</value>
    public ICommand CloseCommand
    {
        get => (ICommand) GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance can close.
    /// </summary>
    /// <value><c>true</c> if this instance can close; otherwise, <c>false</c>.</value>
    public bool CanClose
    {
        get => (bool) GetValue(CanCloseProperty);
        set => SetValue(CanCloseProperty, value);
    }

    public static readonly DependencyProperty CanCloseProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_CanClose")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets a value indicating whether this instance is closed.
    /// </summary>
    /// <value><c>true</c> if this instance is closed; otherwise, <c>false</c>.</value>
    public bool IsClosed
    {
        get =>  (bool) GetValue(IsClosedProperty);
        set
        {
            // Closing raises Closed, runs CloseCommand and returns without touching the margin.
            // Reopening raises Opened. Reopening and assigning the same value both reapply
            // AnchoredMargin.
            var hasChanged = IsClosed != value;
            SetValue(IsClosedProperty, value);
            if (hasChanged && value)
            {
                OnClosed();
                return;
            }

            if (hasChanged)
                OnOpened();

            AnchoredMargin = Margin;
        }
    }

    public static readonly DependencyProperty IsClosedProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_IsClosed")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(FloatingContainer));

    /// <summary>
    /// Occurs when [closed].
    /// </summary>
    public event RoutedEventHandler Closed
    {
        add => AddHandler(ClosedEvent, value);
        remove => RemoveHandler(ClosedEvent, value);
    }

    /// <summary>
    /// Called when [closed].
    /// </summary>
    void OnClosed()
    {
        RaiseEvent(new RoutedEventArgs(ClosedEvent));

        if (CloseCommand is null)
            return;

        // IsClosed is always true here, since OnClosed is called only after it is set true.
        CloseCommand.Execute(IsClosed);
    }

    /// <summary>
    /// Gets or sets the can select.
    /// </summary>
    /// <value>The can select.</value>
    public bool CanSelect
    {
        get => (bool) GetValue(CanSelectProperty);
        set => SetValue(CanSelectProperty, value);
    }

    public static readonly DependencyProperty CanSelectProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_CanSelect")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the is selected.
    /// </summary>
    /// <value>The is selected.</value>
    public bool IsSelected
    {
        get => (bool) GetValue(IsSelectedProperty);
        private set
        {
            // The setter is private, so selection changes only through the pointer, touch and
            // visibility handlers here. Selected is raised only on a false-to-true change.
            var hasChanged = IsSelected != value;
            SetValue(IsSelectedProperty, value);
            if (hasChanged && value is true)
                OnSelected();
        }
    }

    public static readonly DependencyProperty IsSelectedProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_IsSelected")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    public static readonly RoutedEvent SelectedEvent = EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(FloatingContainer));

    /// <summary>
    /// Occurs when [selected].
    /// </summary>
    public event RoutedEventHandler Selected
    {
        add => AddHandler(SelectedEvent, value);
        remove => RemoveHandler(SelectedEvent, value);
    }

    /// <summary>
    /// Called when [selected].
    /// </summary>
    void OnSelected() => RaiseEvent(new RoutedEventArgs(SelectedEvent));

    /// <summary>
    /// Allow to grab the container
    /// </summary>
    /// <value>The can grab.</value>
    public bool CanGrab
    {
        get => (bool) GetValue(CanGrabProperty);
        set => SetValue(CanGrabProperty, value);
    }

    public static readonly DependencyProperty CanGrabProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_CanGrab")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the is grabbed.
    /// </summary>
    /// <value>The is grabbed.</value>
    public bool IsGrabbed
    {
        get => (bool) GetValue(IsGrabbedProperty);
        private set
        {
            // Grabbed or Released is raised only when the value actually changes.
            var hasChanged = IsGrabbed == value;
            SetValue(IsGrabbedProperty, value);
            if (hasChanged)
                return;

            if (value)
                OnGrabbed();
            else
                OnReleased();
        }
    }

    public static readonly DependencyProperty IsGrabbedProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_IsGrabbed")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    public static readonly RoutedEvent GrabbedEvent = EventManager.RegisterRoutedEvent("Grabbed", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(FloatingContainer));

    /// <summary>
    /// Occurs when [grabbed].
    /// </summary>
    public event RoutedEventHandler Grabbed
    {
        add => AddHandler(GrabbedEvent, value);
        remove => RemoveHandler(GrabbedEvent, value);
    }

    /// <summary>
    /// Called when [grabbed].
    /// </summary>
    void OnGrabbed() => RaiseEvent(new RoutedEventArgs(GrabbedEvent));

    /// <summary>
    /// Gets a value that is <c>true</c> while this instance is not grabbed.
    /// </summary>
    public bool IsGrabbing => (bool) GetValue(IsGrabbedProperty) is false;

    /// <summary>
    /// The routed event is registered as "Ungrabbed", so anything that finds it by name must use
    /// that name, not Released.
    /// </summary>
    public static readonly RoutedEvent ReleasedEvent = EventManager.RegisterRoutedEvent("Ungrabbed", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(FloatingContainer));

    /// <summary>
    /// Occurs when [released].
    /// </summary>
    public event RoutedEventHandler Released
    {
        add => AddHandler(ReleasedEvent, value);
        remove => RemoveHandler(ReleasedEvent, value);
    }

    /// <summary>
    /// Called when [released].
    /// </summary>
    void OnReleased() => RaiseEvent(new RoutedEventArgs(ReleasedEvent));

    public static readonly DependencyProperty TopMarginProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_TopMargin")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(int), typeof(FloatingContainer), new PropertyMetadata(0)));

    /// <summary>
    /// Gets or sets the top margin.
    /// </summary>
    /// <value>The top margin.</value>
    public int TopMargin
    {
        get => (int) GetValue(TopMarginProperty);
        set => SetValue(TopMarginProperty, value);
    }

    public static readonly DependencyProperty IsLeftAnchorOnProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_IsLeftAnchorOn")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets a value indicating whether this instance is left anchor on.
    /// </summary>
    /// <value><c>true</c> if this instance is left anchor on; otherwise, <c>false</c>.</value>
    public bool IsLeftAnchorOn
    {
        get => (bool) GetValue(IsLeftAnchorOnProperty);
        set
        {
            // Left and right anchors exclude each other. Turning this one on turns the right
            // anchor off, and that nested setter reapplies the margin, hence the early return.
            SetValue(IsLeftAnchorOnProperty, value);

            if (value)
                if (IsRightAnchorOn)
                {
                    IsRightAnchorOn = false;
                    return;
                }

            AnchoredMargin = Margin;
        }
    }

    public static readonly DependencyProperty LeftAnchorProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_LeftAnchor")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(double), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the left anchor.
    /// </summary>
    /// <value>The left anchor.</value>
    public double LeftAnchor
    {
        get => (double) GetValue(LeftAnchorProperty);
        set
        {
            // A new anchor distance takes effect at once through AnchoredMargin.
            SetValue(LeftAnchorProperty, value);
            AnchoredMargin = Margin;
        }
    }

    public static readonly DependencyProperty IsTopAnchorOnProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_IsTopAnchorOn")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets a value indicating whether this instance is top anchor on.
    /// </summary>
    /// <value><c>true</c> if this instance is top anchor on; otherwise, <c>false</c>.</value>
    public bool IsTopAnchorOn
    {
        get => (bool) GetValue(IsTopAnchorOnProperty);
        set
        {
            // Top and bottom anchors exclude each other in the same way.
            SetValue(IsTopAnchorOnProperty, value);

            if (value)
                if (IsBottomAnchorOn)
                {
                    IsBottomAnchorOn = false;
                    return;
                }

            AnchoredMargin = Margin;
        }
    }

    public static readonly DependencyProperty TopAnchorProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_TopAnchor")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(double), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the top anchor.
    /// </summary>
    /// <value>The top anchor.</value>
    public double TopAnchor
    {
        get => (double) GetValue(TopAnchorProperty);
        set
        {
            SetValue(TopAnchorProperty, value);
            AnchoredMargin = Margin;
        }
    }

    public static readonly DependencyProperty IsRightAnchorOnProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_IsRightAnchorOn")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets a value indicating whether this instance is right anchor on.
    /// </summary>
    /// <value><c>true</c> if this instance is right anchor on; otherwise, <c>false</c>.</value>
    public bool IsRightAnchorOn
    {
        get => (bool) GetValue(IsRightAnchorOnProperty);
        set
        {
            SetValue(IsRightAnchorOnProperty, value);

            if (value)
                if (IsLeftAnchorOn)
                {
                    IsLeftAnchorOn = false;
                    return;
                }

            AnchoredMargin = Margin;
        }
    }

    public static readonly DependencyProperty RightAnchorProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_RightAnchor")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(double), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the right anchor.
    /// </summary>
    /// <value>The right anchor.</value>
    public double RightAnchor
    {
        get => (double) GetValue(RightAnchorProperty);
        set
        {
            SetValue(RightAnchorProperty, value);
            AnchoredMargin = Margin;
        }
    }

    public static readonly DependencyProperty IsBottomAnchorOnProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_IsBottomAnchorOn")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets a value indicating whether this instance is bottom anchor on.
    /// </summary>
    /// <value><c>true</c> if this instance is bottom anchor on; otherwise, <c>false</c>.</value>
    public bool IsBottomAnchorOn
    {
        get => (bool) GetValue(IsBottomAnchorOnProperty);
        set
        {
            SetValue(IsBottomAnchorOnProperty, value);

            if (value)
                if (IsTopAnchorOn)
                {
                    IsTopAnchorOn = false;
                    return;
                }

            AnchoredMargin = Margin;
        }
    }

    public static readonly DependencyProperty BottomAnchorProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_BottomAnchor")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(double), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the bottom anchor.
    /// </summary>
    /// <value>The bottom anchor.</value>
    public double BottomAnchor
    {
        get => (double) GetValue(BottomAnchorProperty);
        set
        {
            SetValue(BottomAnchorProperty, value);
            AnchoredMargin = Margin;
        }
    }

    public static readonly DependencyProperty CanResizeProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_CanResize")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(bool), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the can resize.
    /// </summary>
    /// <value>The can resize.</value>
    public bool CanResize
    {
        get => (bool) GetValue(CanResizeProperty);
        set => SetValue(CanResizeProperty, value);
    }

    public static readonly DependencyProperty BodyMinWidthProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_BodyMinWidth")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(double), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the minimum width of the body.
    /// </summary>
    /// <value>The minimum width of the body.</value>
    public double BodyMinWidth
    {
        get => (double) GetValue(BodyMinWidthProperty);
        set => SetValue(BodyMinWidthProperty, value);
    }

    public static readonly DependencyProperty BodyMinHeightProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_BodyMinHeight")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(double), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the minimum height of the body.
    /// </summary>
    /// <value>The minimum height of the body.</value>
    public double BodyMinHeight
    {
        get => (double) GetValue(BodyMinHeightProperty);
        set => SetValue(BodyMinHeightProperty, value);
    }

    public static readonly DependencyProperty CompactWidthProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_CompactWidth")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(double), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the width of the compact.
    /// </summary>
    /// <value>The width of the compact.</value>
    public double CompactWidth
    {
        get => (double) GetValue(CompactWidthProperty);
        set => SetValue(CompactWidthProperty, value);
    }

    public static readonly DependencyProperty CompactHeightProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_CompactHeight")!), typeof(object)), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(double), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the height of the compact.
    /// </summary>
    /// <value>The height of the compact.</value>
    public double CompactHeight
    {
        get => (double) GetValue(CompactHeightProperty);
        set => SetValue(CompactHeightProperty, value);
    }

    public static readonly DependencyProperty NameStringProperty = Expression.Parameter(typeof(FloatingContainer))
        .Let(parameterExpression => Expression.Lambda<Func<FloatingContainer, object>>(Expression.Property(parameterExpression, typeof(FloatingContainer).GetMethod("get_NameString")!), parameterExpression))
        .Let(expression => DependencyProperty.Register(expression.GetPropertyNameFromTypedExpression(), typeof(string), typeof(FloatingContainer)));

    /// <summary>
    /// Gets or sets the name string.
    /// </summary>
    /// <value>The name string.</value>
    public string NameString
    {
        get => (string) GetValue(NameStringProperty);
        set => SetValue(NameStringProperty, value);
    }
    #endregion properties

    /// <summary>
    /// Initializes a new instance of the <see cref="FloatingContainer"/> class.
    /// </summary>
    public FloatingContainer()
    {
        // Positions start unset so AnchoredMargin keeps the margin given in markup until the user
        // drags or resizes.
        _x = Unset;
        _y = Unset;
        _touchDeviceStartingPosition = new Point(Unset, Unset);
        _timestamp = TouchInitTimeout;
        
        // The defaults below are assigned after the XAML loads, so they override any values this
        // control's own XAML sets for them.
        InitializeComponent();

        CanMinimize = true;
        CanGrab = true;
        Cursor = Cursors.Arrow;
        CanClose = true;
        CanSelect = true;
        CanCollapse = false;
        CanResize = false;
        // IsRestored starts false, so this raises Restored during construction, before any handler
        // from outside can be attached.
        IsRestored = true;
        HasTitleBar = true;

        // These value-changed hooks see every change, including changes from bindings and styles
        // that skip the CLR setters.
        DependencyPropertyDescriptor
            .FromProperty(IsClosedProperty, typeof(FloatingContainer))
            .AddValueChanged(this, OnIsClosedChanged);

        DependencyPropertyDescriptor
            .FromProperty(VisibilityProperty, typeof(FloatingContainer))
            .AddValueChanged(this, OnVisibilityChanged);

        // The panel-opacity preference applies except while the mouse is over the container.
        ApplyOpacity();
    }

    /// <summary>
    /// Minimizes this instance.
    /// </summary>
    public void Minimize()
    {
        // Minimized, restored and collapsed are kept exclusive. Restored and collapsed are cleared
        // even when CanMinimize is false, and leaving collapsed puts back the body size saved
        // before collapsing.
        if (CanMinimize && !IsMinimized)
            IsMinimized = true;

        if (IsRestored)
            IsRestored = false;

        if (IsCollapsed)
        {
            Body.Width = bodyPreviousWidth;
            Body.Height = bodyPreviousHeight;
            IsCollapsed = false;
        }
    }

    /// <summary>
    /// Restores this instance.
    /// </summary>
    public void Restore()
    {
        // Restored is set only if minimizing or collapsing is allowed; minimized and collapsed are
        // cleared either way.
        if (CanRestore && !IsRestored)
            IsRestored = true;

        if (IsMinimized)
            IsMinimized = false;

        if (IsCollapsed)
        {
            Body.Width = bodyPreviousWidth;
            Body.Height = bodyPreviousHeight;
            IsCollapsed = false;
        }
    }

    /// <summary>
    /// Collapses this instance.
    /// </summary>
    public void Collapse()
    {
        if (CanCollapse && !IsCollapsed)
        {
            // The body size is saved before it shrinks to the compact size, so Minimize and
            // Restore can put it back.
            bodyPreviousWidth = Body.Width;
            bodyPreviousHeight = Body.Height;
            IsCollapsed = true;
            Body.Width = CompactWidth;
            Body.Height = CompactHeight;
        }

        // Minimized and restored are cleared even when CanCollapse is false.
        if (IsMinimized)
            IsMinimized = false;

        if (IsRestored)
            IsRestored = false;
    }

    /// <summary>
    /// Selects this instance.
    /// </summary>
    public void Select()
    {
        if (CanSelect is false)
            return;

        if (_parent is not Panel panel)
            return;

        // Removing and adding again moves the container to the end of Children, so it draws above
        // siblings with the same ZIndex.
        panel.Children.Remove(this);
        panel.Children.Add(this);
    }

    /// <summary>
    /// Handles the MouseEnter event of the TitleLabel control.
    /// </summary>
    /// <param name="Object">The object.</param>
    /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
    void TitleLabelOnMouseEnter(object Object, MouseEventArgs e)
    {
        if (_isMouseOverTitle)
            return;

        _isMouseOverTitle = true;

        // Mouse.OverrideCursor applies to the whole application, so the leave handler must reset
        // it.
        if (CanSelect)
            Mouse.OverrideCursor = Cursors.Hand;

        e.Handled = true;
    }

    /// <summary>
    /// Handles the MouseLeave event of the TitleLabel control.
    /// </summary>
    /// <param name="Object">The object.</param>
    /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
    void TitleLabelOnMouseLeave(object Object, MouseEventArgs e)
    {
        if (!_isMouseOverTitle)
            return;

        _isMouseOverTitle = false;
        Mouse.OverrideCursor = null;
        e.Handled = true;
    }

    /// <summary>
    /// Handles the MouseDown event of the TitleLabel control.
    /// </summary>
    /// <param name="Object">The object.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    void TitleLabelOnMouseDown(object Object, MouseButtonEventArgs e)
    {
        var p = new Point();

        if (e.LeftButton == MouseButtonState.Pressed)
        {
            // A single click starts a possible drag. The second click of a double click toggles
            // minimized, but not while a drag is going on.
            if (e.ClickCount == 1)
            {
                p = e.GetPosition(TitleLabel);
                OnFloatingWindowMouseDown(p);
                return;
            }

            if (e.ClickCount == 2)
                if (!IsGrabbed)
                {
                    var point = e.GetPosition(TitleLabel);
                    OnFloatingWindowDoubleClick(point);
                }
        }
    }

    /// <summary>
    /// Handles the MouseUp event of the TitleLabel control.
    /// </summary>
    /// <param name="o">The o.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    void TitleLabelOnMouseUp(object o, MouseButtonEventArgs e)
    {
        // Only a release while the pointer is flagged over the title ends the grab here.
        if (e.LeftButton is MouseButtonState.Released)
            if (_isMouseOverTitle)
            {
                var point = e.GetPosition(TitleLabel);
                OnFloatingWindowMouseUp(point);
            }
    }

    /// <summary>
    /// Handles the MouseMove event of the TitleLabel control.
    /// </summary>
    /// <param name="Object">The object.</param>
    /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
    void TitleLabelOnMouseMove(object Object, MouseEventArgs e)
    {
        if (e.LeftButton is not MouseButtonState.Pressed)
            return;

        // A stylus hovering above the screen also produces mouse moves; they are ignored so
        // hovering never drags.
        if (e.StylusDevice is not null)
            if (e.StylusDevice.InAir)
                return;

        if (_parent is null || !CanSelect || !CanGrab)
            return;

        // A container anchored on both axes cannot move.
        if ((IsLeftAnchorOn || IsRightAnchorOn) && (IsTopAnchorOn || IsBottomAnchorOn))
            return;

        // A press since the last release is required; IsSelected is set by the press and cleared
        // by the release.
        if (IsSelected is false)
            return;

        if (IsGrabbed is false)
        {
            // The mouse is captured on the first move, so moves keep arriving when the pointer
            // runs ahead of the title.
            IsGrabbed = true;
            Mouse.Capture(TitleLabel, CaptureMode.Element);
        }

        var a = e.GetPosition(TitleLabel);
        DoMove(a);
    }

    /// <summary>
    /// Does the move.
    /// </summary>
    /// <param name="a">The pointer position on the title label.</param>
    void DoMove(Point a)
    {
        // The pointer is read relative to the title, which moves with the container, so a.X -
        // _grabX is the movement since the last move. For example, left 100, grabbed at x 20,
        // pointer now at x 50 gives left 130. An anchored axis ignores the pointer.
        double left;

        if (IsLeftAnchorOn)
            left = LeftAnchor;
        else if (IsRightAnchorOn)
            left = _parent.ActualWidth - RightAnchor - ActualWidth;
        else
        {
            var margin = AnchoredMargin;
            var newLeft = margin.Left + a.X - _grabX;

            // Keeps the right edge inside the parent. The left is then rounded to whole pixels and
            // kept at Origin or beyond.
            if (newLeft + ActualWidth > _parent.ActualWidth)
                newLeft = _parent.ActualWidth - ActualWidth;

            left = Math.Max(Origin, Math.Round(newLeft));
        }

        double top;

        if (IsTopAnchorOn)
            top = TopAnchor;
        else if (IsBottomAnchorOn)
            top = _parent.ActualHeight - BottomAnchor - ActualHeight;
        else
        {
            var margin = AnchoredMargin;
            var newTop = margin.Top + a.Y - _grabY;

            if (newTop + ActualHeight > _parent.ActualHeight)
                newTop = _parent.ActualHeight - ActualHeight;

            // Keeps the top no higher than TopMargin - TopMarginOffset and never negative. For
            // example, TopMargin 30 stops the top at 25, and TopMargin 2 stops it at 0.
            top = Math.Max(Math.Max(TopMargin - TopMarginOffset, 0), Math.Round(newTop));
        }

        // Stored so later calls to AnchoredMargin keep this position instead of the margin they
        // are given.
        _x = left;
        _y = top;

        // Right and bottom margins are always reset to Origin; the container is placed by left and
        // top only.
        Margin = new Thickness(left, top, Origin, Origin);
    }

    /// <summary>
    /// Handles the TouchDown event of the TitleLabel control.
    /// </summary>
    /// <param name="Object">The object.</param>
    /// <param name="e">The <see cref="TouchEventArgs"/> instance containing the event data.</param>
    void TitleLabelOnTouchDown(object Object, TouchEventArgs e)
    {
        // A new touch replaces the tracked device. The old handlers come off first so the old
        // device cannot move the container.
        if (_touchDevice is not null)
        {
            _touchDevice.Deactivated -= TouchDeviceOnDeactivated;
            _touchDevice.Updated -= TouchDeviceOnUpdated;
        }

        if (TitleLabel is IInputElement element)
        {
            var tp = e.GetTouchPoint(element);
            var position = tp.Position;

            // A second tap within DoubleTapTime and within TouchDeviceRestTolerance of the last
            // tracked touch position toggles minimized instead of starting a drag.
            if (IsTouchDoubleClickInTime(position, e.Timestamp))
                OnFloatingWindowDoubleClick(position);
            else
            {
                OnFloatingWindowMouseDown(position);
                _touchDevice = e.TouchDevice;
                _touchDevice.Deactivated += TouchDeviceOnDeactivated;
                _touchDevice.Updated += TouchDeviceOnUpdated;
                _touchDeviceStartingPosition = tp.Position;
            }
                
            // Recorded in both cases, so a third quick tap can count as another double tap.
            _timestamp = e.Timestamp;
        }
    }

    /// <summary>
    /// Handles the Updated event of the touch device.
    /// </summary>
    /// <param name="Object">The object.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    void TouchDeviceOnUpdated(object Object, EventArgs e)
    {
        if (_touchDevice is null)
            return;

        if (TitleLabel is not IInputElement element)
            return;

        var position = _touchDevice.GetTouchPoint(element).Position;

        // Points above the title keep the last tracked Y.
        if (position.Y < Origin)
            position = new Point(position.X, _touchDeviceStartingPosition.Y);

        // Repeated updates at the same point do not move the container.
        if (_touchDeviceStartingPosition.Equals(position))
            return;

        _touchDeviceStartingPosition = position;
        DoMove(position);
    }

    /// <summary>
    /// Touches the device on deactivated.
    /// </summary>
    /// <param name="Object">The object.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    void TouchDeviceOnDeactivated(object Object, EventArgs e)
    {
        _touchDevice.Deactivated -= TouchDeviceOnDeactivated;
        _touchDevice.Updated -= TouchDeviceOnUpdated;
        // Lifting the finger ends the drag as a mouse release at the last tracked point.
        OnFloatingWindowMouseUp(_touchDeviceStartingPosition);
    }

    /// <summary>
    /// Called when the title is double clicked or double tapped; toggles between minimized and restored.
    /// </summary>
    /// <param name="a">The pointer position on the title label.</param>
    void OnFloatingWindowDoubleClick(Point a)
    {
        if (CanSelect)
        {
            // A double click selects the container only when it cannot minimize. The cursor then
            // shows SizeAll if the container can still move on some axis; otherwise it follows the
            // pointer position.
            IsSelected = CanMinimize is false;

            if (!IsSelected)
                FocusOnFloatingWindow(a);
            else if (CanGrab)
                if (!(IsLeftAnchorOn || IsRightAnchorOn) || !(IsTopAnchorOn || IsBottomAnchorOn))
                    Mouse.OverrideCursor = Cursors.SizeAll;
        }

        // Toggles between minimized and restored. Minimize still clears restored and collapsed
        // when CanMinimize is false.
        if (IsMinimized)
            Restore();
        else
            Minimize();
    }

    /// <summary>
    /// Called when [floating window mouse down].
    /// </summary>
    /// <param name="a">The pointer position on the title label.</param>
    void OnFloatingWindowMouseDown(Point a)
    {
        if (CanSelect)
        {
            // The press selects the container, records the grab point and brings it to the front.
            // The SizeAll cursor shows only when at least one axis is free to move.
            IsSelected = true;
            _grabX = a.X;
            _grabY = a.Y;
            ChangeFocus();

            if (CanGrab)
                if (!(IsLeftAnchorOn || IsRightAnchorOn) || !(IsTopAnchorOn || IsBottomAnchorOn))
                    Mouse.OverrideCursor = Cursors.SizeAll;
        }
    }

    /// <summary>
    /// Called when [floating window mouse up].
    /// </summary>
    /// <param name="a">The pointer position on the title label.</param>
    void OnFloatingWindowMouseUp(Point a)
    {
        if (CanSelect)
        {
            // The release deselects, ends a grab together with its mouse capture, and sets the
            // cursor from where the pointer is.
            IsSelected = false;
            if (IsGrabbed)
                if (CanGrab)
                    if (!(IsLeftAnchorOn || IsRightAnchorOn) || !(IsTopAnchorOn || IsBottomAnchorOn))
                    {
                        Mouse.Capture(TitleLabel, CaptureMode.None);
                        IsGrabbed = false;
                    }

            FocusOnFloatingWindow(a);
        }
    }

    /// <summary>
    /// Determines whether [is touch double click in time] [the specified position].
    /// </summary>
    /// <param name="position">The position.</param>
    /// <param name="time">The time.</param>
    /// <returns><c>true</c> if [is touch double click in time] [the specified position]; otherwise, <c>false</c>.</returns>
    bool IsTouchDoubleClickInTime(Point position, int time) 
        => Math.Abs(_timestamp - time) <= DoubleTapTime &&
           Math.Abs(_touchDeviceStartingPosition.X - position.X) <= TouchDeviceRestTolerance &&
           Math.Abs(_touchDeviceStartingPosition.Y - position.Y) <= TouchDeviceRestTolerance;

    /// <summary>
    /// Handles the Click event of the MinimizeButton control.
    /// </summary>
    /// <param name="a">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="b">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    void MinimizeButtonOnClick(object a, RoutedEventArgs b)
    {
        if (!IsMinimized)
            Minimize();
    }

    /// <summary>
    /// Handles the Click event of the CollapseButton control.
    /// </summary>
    /// <param name="a">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="b">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    void CollapseButtonOnClick(object a, RoutedEventArgs b)
    {
        if (!IsCollapsed)
            Collapse();
    }

    /// <summary>
    /// Handles the Click event of the RestoreButton control.
    /// </summary>
    /// <param name="a">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="b">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
    void RestoreButtonOnClick(object a, RoutedEventArgs b)
    {
        if (!IsRestored)
            Restore();
    }

    /// <summary>
    /// Handles the SizeChanged event of the parent.
    /// </summary>
    /// <param name="a">Object that raised the event.</param>
    /// <param name="b">SizeChangedEventArgs.</param>
    void OnAnchorSizeChanged(object a, SizeChangedEventArgs b)
    {
        // Runs when the parent is resized, so b.NewSize is the parent's size. Anchored axes follow
        // their anchors, and a free axis is pushed back inside. If the container no longer fits at
        // its left, it moves left. If it is wider than the parent, it sits at Origin, and with
        // CanResize the body shrinks by the shortfall but not below BodyMinWidth. For example,
        // parent 300, container 400 and body 350 give body 250.
        if (_parent is null || Body is null)
            return;

        var margin = AnchoredMargin;
        var left = margin.Left;
        var top = margin.Top;

        if (IsLeftAnchorOn)
            left = LeftAnchor;
        else if (IsRightAnchorOn)
            left = _parent.ActualWidth - RightAnchor - ActualWidth;
        else if (b.WidthChanged)
        {
            var newSize = b.NewSize;

            if (newSize.Width < AnchoredMargin.Left + ActualWidth)
            {
                if (newSize.Width < ActualWidth)
                {
                    if (CanResize)
                    {
                        var bodyWidth = Body.ActualWidth + newSize.Width - ActualWidth;
                        bodyWidth = bodyWidth < BodyMinWidth ? BodyMinWidth : bodyWidth;
                        bodyPreviousWidth = bodyWidth;
                        Body.Width = bodyWidth;
                    }

                    left = Origin;
                }
                else
                    left = newSize.Width - ActualWidth;
            }
        }

        if (IsTopAnchorOn)
            top = TopAnchor;
        else if (IsBottomAnchorOn)
            top = _parent.ActualHeight - BottomAnchor - ActualHeight;
        else if (b.HeightChanged)
        {
            // The same rules apply to height.
            var newSize = b.NewSize;

            if (newSize.Height < AnchoredMargin.Top + ActualHeight)
            {
                if (newSize.Height < ActualHeight)
                {
                    if (CanResize)
                    {
                        var bodyHeight = Body.ActualHeight + newSize.Height - ActualHeight;
                        bodyHeight = bodyHeight < BodyMinHeight ? BodyMinHeight : bodyHeight;
                        bodyPreviousHeight = bodyHeight;
                        Body.Height = bodyHeight;
                    }

                    top = Origin;
                }
                else
                    top = newSize.Height - ActualHeight;
            }
        }

        // Stored positions follow the new place only once one has been stored.
        _x = (_x > Unset) ? left : Unset;
        _y = (_y > Unset) ? top : Unset;

        Margin = new Thickness(left, top, Origin, Origin);
    }

    /// <summary>
    /// Handles the Loaded event of this instance.
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">The b.</param>
    void OnLoaded(object a, RoutedEventArgs b) => AnchoredMargin = Margin;

    /// <summary>
    /// Shows the hand cursor when the specified position is on the title label.
    /// </summary>
    /// <param name="a">The pointer position on the title label.</param>
    void FocusOnFloatingWindow(Point a)
    {
        // The hand cursor shows only while the point lies within the title; anywhere else the
        // application-wide override is cleared.
        if (CanSelect)
            if (a.X >= Origin)
                if (a.X <= TitleLabel.ActualWidth)
                    if (a.Y >= Origin)
                        if (a.Y <= TitleLabel.ActualHeight)
                        {
                            Mouse.OverrideCursor = Cursors.Hand;
                            return;
                        }

        Mouse.OverrideCursor = null;
    }

    /// <summary>
    /// Reading gives Margin. Writing computes the actual margin: on each axis an anchor wins, then
    /// a stored _x or _y, then the given value. Right and bottom come from the value.
    /// "AnchoredMargin = Margin" reapplies these rules to the current margin.
    /// </summary>
    public Thickness AnchoredMargin
    {
        get => Margin;
        set
        {
            if (Body is not null && _parent is not null)
            {
                // The fit test uses the current Margin, not the incoming value. When the parent is
                // too small, the body shrinks if CanResize allows, never below the minimum, and
                // the stored position resets to Origin.
                if (_parent.ActualWidth < AnchoredMargin.Left + ActualWidth)
                {
                    if (CanResize)
                    {
                        var bodyWidth = Body.ActualWidth + _parent.ActualWidth - ActualWidth;
                        bodyWidth = bodyWidth < BodyMinWidth ? BodyMinWidth : bodyWidth;
                        bodyPreviousWidth = bodyWidth;
                        Body.Width = bodyWidth;
                    }

                    _x = Origin;
                }

                if (_parent.ActualHeight < ActualHeight)
                {
                    if (CanResize)
                    {
                        var bodyHeight = Body.ActualHeight + _parent.ActualHeight - ActualHeight;
                        bodyHeight = bodyHeight < BodyMinHeight ? BodyMinHeight : bodyHeight;
                        bodyPreviousHeight = bodyHeight;
                        Body.Height = bodyHeight;
                    }

                    _y = Origin;
                }
            }

            // A saved body size below MinimumBodyExtent falls back to the minimum body size, so
            // leaving collapsed never applies anything smaller.
            if (bodyPreviousWidth < MinimumBodyExtent)
                bodyPreviousWidth = BodyMinWidth;
            if (bodyPreviousHeight < MinimumBodyExtent)
                bodyPreviousHeight = BodyMinHeight;

            Margin = new Thickness(
                IsLeftAnchorOn ? LeftAnchor : IsRightAnchorOn ? _parent.ActualWidth - RightAnchor - ActualWidth :
                _x > Unset ? _x : value.Left,
                IsTopAnchorOn ? TopAnchor : IsBottomAnchorOn ? _parent.ActualHeight - BottomAnchor - ActualHeight :
                _y > Unset ? _y : value.Top,
                value.Right,
                value.Bottom);
        }
    }

    /// <summary>
    /// Handles the container's own size changes, not the parent's. It is skipped during thumb
    /// drags, since the resize methods place the container themselves.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo a)
    {
        if (!_isResizing && _parent is not null)
        {
            var margin = AnchoredMargin;
            var left = margin.Left;
            var top = margin.Top;

            if (a.WidthChanged)
            {
                if (IsLeftAnchorOn)
                    left = LeftAnchor;
                else if (IsRightAnchorOn)
                    left = _parent.ActualWidth - RightAnchor - ActualWidth;
                else
                {
                    // On a free axis, a width change larger than SizeChangeThreshold keeps the
                    // right edge where it was by adding prev - new to left. For example, left 200
                    // and width 300 growing to 350 give left 150. If the box then sticks out, it
                    // is set flush with the parent's right edge; if it is wider than the parent,
                    // it goes to Origin and the body shrinks when allowed.
                    var widthDifference = a.PreviousSize.Width - a.NewSize.Width;

                    if (Math.Abs(widthDifference) > SizeChangeThreshold)
                    {
                        if (a.NewSize.Width > _parent.ActualWidth)
                        {
                            if (CanResize)
                            {
                                var bodyWidth = Body.ActualWidth + _parent.ActualWidth - ActualWidth;
                                bodyWidth = bodyWidth < BodyMinWidth ? BodyMinWidth : bodyWidth;
                                bodyPreviousWidth = bodyWidth;
                                Body.Width = bodyWidth;
                            }

                            left = Origin;
                        }
                        else if (a.PreviousSize.Width > _parent.ActualWidth || left + widthDifference > _parent.ActualWidth)
                            left = _parent.ActualWidth - a.NewSize.Width;
                        else
                            left += widthDifference;

                        left = Math.Max(Origin, left);
                    }
                }
            }

            if (a.HeightChanged)
            {
                if (IsTopAnchorOn)
                    top = TopAnchor;
                else if (IsBottomAnchorOn)
                    top = _parent.ActualHeight - BottomAnchor - ActualHeight;
                else if (Math.Abs(a.PreviousSize.Height - a.NewSize.Height) > SizeChangeThreshold)
                {
                    // A height change keeps the top in place unless the bottom would pass the
                    // parent's bottom; then the box sits flush with the bottom. A box taller than
                    // the parent goes to Origin.
                    if (a.NewSize.Height > _parent.ActualHeight)
                    {
                        if (CanResize)
                        {
                            var bodyHeight = Body.ActualHeight + _parent.ActualHeight - ActualHeight;
                            bodyHeight = bodyHeight < BodyMinHeight ? BodyMinHeight : bodyHeight;
                            bodyPreviousHeight = bodyHeight;
                            Body.Height = bodyHeight;
                        }

                        top = Origin;
                    }
                    else if (a.PreviousSize.Height > _parent.ActualHeight || a.NewSize.Height + top > _parent.ActualHeight)
                        top = _parent.ActualHeight - a.NewSize.Height;

                    top = Math.Max(Origin, top);
                }
            }

            _x = _x > Unset ? left : Unset;
            _y = _y > Unset ? top : Unset;

            Margin = new Thickness(left, top, Origin, Origin);
        }

        base.OnRenderSizeChanged(a);
    }

    protected override void OnMouseDown(MouseButtonEventArgs a)
    {
        // Marking the press handled stops it bubbling to the parent and its handlers.
        a.Handled = true;
        base.OnMouseDown(a);
    }

    protected override void OnMouseUp(MouseButtonEventArgs a)
    {
        a.Handled = true;
        base.OnMouseUp(a);
    }
    protected override void OnPreviewMouseDown(MouseButtonEventArgs a)
    {
        // The tunnelling preview runs before children handle the press, so a click anywhere in the
        // container selects it and brings it to the front.
        if (CanSelect)
        {
            IsSelected = true;
            ChangeFocus();
        }

        base.OnPreviewMouseDown(a);
    }

    /// <summary>
    /// Follows the size changes of a new parent.
    /// </summary>
    /// <param name="a">Old visual parent of this element.</param>
    protected override void OnVisualParentChanged(DependencyObject a)
    {
        // Uses the logical Parent. The Remove and Add in ChangeFocus and Select come through here
        // first with no parent, then with the same parent. Both return at once, so bringing the
        // container to the front does not rewire anything.
        if (Parent is null || Parent.Equals(_parent))
            return;

        if (_parent is not null)
            _parent.SizeChanged -= OnAnchorSizeChanged;

        _parent = Parent as FrameworkElement;

        if (_parent is not null)
        {
            // Only one parent's SizeChanged is hooked at a time; the old one is unhooked above.
            _parent.SizeChanged += OnAnchorSizeChanged;
            AnchoredMargin = Margin;
            MinWidth = Origin;
        }

        base.OnVisualParentChanged(a);
    }

    void ChangeFocus()
    {
        // Removing and re-adding takes the container out of the tree and back, which raises
        // Unloaded and Loaded on it and its children.
        if (_parent is Panel panel)
        {
            panel.Children.Remove(this);
            panel.Children.Add(this);
        }
    }

    /// <summary>
    /// Handles the DragDelta event of the Top thumb control.
    /// </summary>
    /// <param name="o">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="e">The <see cref="DragDeltaEventArgs" /> instance containing the event data.</param>
    void OnTopThumbDragDelta(object o, DragDeltaEventArgs e)
    {
        VerticalResize(e);
        e.Handled = true;
    }

    /// <summary>
    /// Handles the DragDelta event of the Right thumb control.
    /// </summary>
    /// <param name="o">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="e">The <see cref="DragDeltaEventArgs" /> instance containing the event data.</param>
    void OnRightThumbDragDelta(object o, DragDeltaEventArgs e)
    {
        RightResize(e);
        e.Handled = true;
    }

    /// <summary>
    /// Handles the DragDelta event of the Bottom thumb control.
    /// </summary>
    /// <param name="o">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="e">The <see cref="DragDeltaEventArgs" /> instance containing the event data.</param>
    void OnBottomThumbDragDelta(object o, DragDeltaEventArgs e)
    {
        BottomResize(e);
        e.Handled = true;
    }

    /// <summary>
    /// Handles the DragDelta event of the Left thumb control.
    /// </summary>
    /// <param name="o">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="e">The <see cref="DragDeltaEventArgs" /> instance containing the event data.</param>
    void OnLeftThumbDragDelta(object o, DragDeltaEventArgs e)
    {
        LeftResize(e);
        e.Handled = true;
    }

    /// <summary>
    /// Handles the DragDelta event of the TopLeft thumb control.
    /// </summary>
    /// <param name="o">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="e">The <see cref="DragDeltaEventArgs" /> instance containing the event data.</param>
    void OnTopLeftThumbDragDelta(object o, DragDeltaEventArgs e)
    {
        // Corner thumbs apply both edges from the same event; each edge method reads only its own
        // axis.
        LeftResize(e);
        VerticalResize(e);
        e.Handled = true;
    }

    /// <summary>
    /// Handles the DragDelta event of the TopRight thumb control.
    /// </summary>
    /// <param name="o">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="e">The <see cref="DragDeltaEventArgs" /> instance containing the event data.</param>
    void OnTopRightThumbDragDelta(object o, DragDeltaEventArgs e)
    {
        RightResize(e);
        VerticalResize(e);
        e.Handled = true;
    }

    /// <summary>
    /// Handles the DragDelta event of the BottomLeft thumb control.
    /// </summary>
    /// <param name="o">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="e">The <see cref="DragDeltaEventArgs" /> instance containing the event data.</param>
    void OnBottomLeftThumbDragDelta(object o, DragDeltaEventArgs e)
    {
        LeftResize(e);
        BottomResize(e);
        e.Handled = true;
    }

    /// <summary>
    /// Handles the DragDelta event of the BottomRight thumb control.
    /// </summary>
    /// <param name="o">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="e">The <see cref="DragDeltaEventArgs" /> instance containing the event data.</param>
    void OnBottomRightThumbDragDelta(object o, DragDeltaEventArgs e)
    {
        RightResize(e);
        BottomResize(e);
        e.Handled = true;
    }

    /// <summary>
    /// Handles the DragStarted event of any Thumb control.
    /// </summary>
    /// <param name="a">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="b">The <see cref="DragStartedEventArgs" /> instance containing the event data.</param>
    void OnDragStarted(object a, DragStartedEventArgs b)
    {
        // Overflow is reset at the start of each drag, so a limit hit in an earlier drag does not
        // block the new one.
        _horizontalOverflow = Origin;
        _verticalOverflow = Origin;
        _isResizing = true;
    }

    /// <summary>
    /// Handles the DragCompleted event of any Thumb control.
    /// </summary>
    /// <param name="a">The <see cref="object" /> instance containing the event data.</param>
    /// <param name="b">The <see cref="DragCompletedEventArgs" /> instance containing the event data.</param>
    void OnDragCompleted(object a, DragCompletedEventArgs b) => _isResizing = false;

    /// <summary>
    /// Resizes from the top edge.
    /// </summary>
    /// <param name="a">A.</param>
    void VerticalResize(DragDeltaEventArgs a)
    {
        // Dragging the top edge down shrinks the body and lowers the top by the same amount, so
        // the bottom stays put. Dragging up raises the top and grows the body. For example, top
        // 100 and body 200 with delta +30 and BodyMinHeight 180 give body 180, top 120 and
        // overflow 10. Delta -30 gives top 70 and body 230.
        if (Body is null)
            return;

        if (IsTopAnchorOn || IsCollapsed)
            return;

        // Past a limit the edge stays put until the delta shrinks below the recorded overflow.
        if (Math.Abs(_verticalOverflow) > Math.Abs(a.VerticalChange))
        {
            _verticalOverflow = a.VerticalChange;
            return;
        }

        var x = Margin;
        var marginTop = x.Top;
        var bodyHeight = Body.ActualHeight;

        if (a.VerticalChange >= Origin)
        {
            bodyHeight -= a.VerticalChange;

            if (bodyHeight < BodyMinHeight)
            {
                _verticalOverflow = BodyMinHeight - bodyHeight;
                bodyHeight = BodyMinHeight;
            }
            else
                _verticalOverflow = Origin;

            marginTop += Body.ActualHeight - bodyHeight;
        }
        else
        {
            marginTop += a.VerticalChange;
            if (marginTop <= Origin)
            {
                _verticalOverflow = marginTop;
                marginTop = Origin;
            }
            else
                _verticalOverflow = Origin;
            // The top may rise no higher than TopMargin - TopMarginOffset and no higher than -1.
            // The body grows by exactly how far the top moved.
            var minimumTop = Math.Max(TopMargin - TopMarginOffset, -1);
            marginTop = marginTop > minimumTop ? marginTop : minimumTop;
            x = Margin;
            bodyHeight += x.Top - marginTop;
        }

        x = Margin;
        Margin = new Thickness(x.Left, marginTop, Origin, Origin);
        bodyPreviousHeight = bodyHeight;
        Body.Height = bodyHeight;
    }

    /// <summary>
    /// Resizes from the right edge.
    /// </summary>
    /// <param name="a">A.</param>
    void RightResize(DragDeltaEventArgs a)
    {
        if (Body is null)
            return;

        if (_parent is null)
            return;

        // The right edge is the one moving, so the margin stays and only the body width changes.
        if (IsRightAnchorOn || IsCollapsed)
            return;

        if (Math.Abs(_horizontalOverflow) > Math.Abs(a.HorizontalChange))
        {
            _horizontalOverflow = a.HorizontalChange;
            return;
        }

        // Growth stops at the parent's right edge, and the rest is kept as overflow. For example,
        // parent 500, left 100, width 350 and delta +80 give 50 more body width and overflow 30.
        // Shrinking stops at BodyMinWidth.
        var bodyWidth = Body.ActualWidth + a.HorizontalChange;

        if (a.HorizontalChange >= Origin)
        {
            var newWidth = ActualWidth + a.HorizontalChange;
            var x = Margin;

            if (x.Left + newWidth > _parent.ActualWidth)
            {
                x = Margin;
                var available = _parent.ActualWidth - x.Left - ActualWidth;
                bodyWidth = Body.ActualWidth + available;
                _horizontalOverflow = a.HorizontalChange - available;
            }
            else
                _horizontalOverflow = Origin;
        }
        else if (bodyWidth < BodyMinWidth)
        {
            _horizontalOverflow = a.HorizontalChange + bodyWidth - BodyMinWidth;
            bodyWidth = BodyMinWidth;
        }
        else
            _horizontalOverflow = Origin;

        bodyPreviousWidth = bodyWidth;
        Body.Width = bodyWidth;
    }

    /// <summary>
    /// Resizes from the bottom edge.
    /// </summary>
    /// <param name="a">The <see cref="DragDeltaEventArgs" /> instance containing the event data.</param>
    void BottomResize(DragDeltaEventArgs a)
    {
        if (Body is null)
            return;

        if (_parent is null)
            return;

        if (IsBottomAnchorOn || IsCollapsed)
            return;

        if (Math.Abs(_verticalOverflow) > Math.Abs(a.VerticalChange))
        {
            _verticalOverflow = a.VerticalChange;
            return;
        }

        // Same rules as RightResize, against the parent's bottom edge and BodyMinHeight.
        var bodyHeight = Body.ActualHeight + a.VerticalChange;

        if (a.VerticalChange >= Origin)
        {
            var newHeight = ActualHeight + a.VerticalChange;
            var x = Margin;

            if (x.Top + newHeight > _parent.ActualHeight)
            {
                x = Margin;
                var available = _parent.ActualHeight - x.Top - ActualHeight;
                bodyHeight = Body.ActualHeight + available;
                _verticalOverflow = a.VerticalChange - available;
            }
            else
                _verticalOverflow = Origin;
        }
        else if (bodyHeight < BodyMinHeight)
        {
            _verticalOverflow = a.VerticalChange + bodyHeight - BodyMinHeight;
            bodyHeight = BodyMinHeight;
        }
        else
            _verticalOverflow = Origin;

        bodyPreviousHeight = bodyHeight;
        Body.Height = bodyHeight;
    }

    /// <summary>
    /// Resizes from the left edge.
    /// </summary>
    /// <param name="a">A.</param>
    void LeftResize(DragDeltaEventArgs a)
    {
        if (Body is null)
            return;

        if (IsLeftAnchorOn || IsCollapsed)
            return;

        if (Math.Abs(_horizontalOverflow) > Math.Abs(a.HorizontalChange))
        {
            _horizontalOverflow = a.HorizontalChange;
            return;
        }

        // Dragging the left edge mirrors the top edge: the right edge stays put while the left
        // margin moves with the change in body width.
        var x = Margin;
        var marginLeft = x.Left;
        var bodyWidth = Body.ActualWidth;

        if (a.HorizontalChange >= Origin)
        {
            bodyWidth -= a.HorizontalChange;

            if (bodyWidth < BodyMinWidth)
            {
                _horizontalOverflow = BodyMinWidth - bodyWidth;
                bodyWidth = BodyMinWidth;
            }
            else
                _horizontalOverflow = Origin;

            marginLeft += Body.ActualWidth - bodyWidth;
        }
        else
        {
            marginLeft += a.HorizontalChange;
            if (marginLeft <= Origin)
            {
                _horizontalOverflow = marginLeft;
                marginLeft = Origin;
            }
            else
                _horizontalOverflow = Origin;

            x = Margin;
            bodyWidth += x.Left - marginLeft;
        }

        // The stored X follows the new left only once a position has been stored.
        _x = _x > Unset ? marginLeft : Unset;
        x = Margin;
        Margin = new Thickness(marginLeft, x.Top, Origin, Origin);
        bodyPreviousWidth = bodyWidth;
        Body.Width = bodyWidth;
    }

    /// <summary>
    /// Called when [is closed changed].
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">The b.</param>
    static void OnIsClosedChanged(object a, EventArgs b)
    {
        if (a is not FloatingContainer floatingContainer)
            return;

        // Hidden keeps the layout slot, unlike Collapsed. The Visibility change in turn runs
        // OnVisibilityChanged, which deselects a closed container.
        floatingContainer.Visibility = floatingContainer.IsClosed ? Visibility.Hidden : Visibility.Visible;
        // Runs for every change, including changes that bypass the CLR setter.
        if (floatingContainer.IsClosed is false)
            floatingContainer.OnOpened();
    }

    /// <summary>
    /// Called when [visibility changed].
    /// </summary>
    /// <param name="a">A.</param>
    /// <param name="b">The b.</param>
    static void OnVisibilityChanged(object a, EventArgs b)
    {
        if (a is not FloatingContainer floatingContainer)
            return;

        // Hidden or collapsed containers are deselected; shown ones are selected and brought to
        // the front.
        if (floatingContainer.Visibility != Visibility.Visible)
            floatingContainer.IsSelected = false;
        else
        {
            floatingContainer.IsSelected = true;
            floatingContainer.ChangeFocus();
        }
    }

    void FloatingContainerOnMouseEnter(object Object, MouseEventArgs e) => Opacity = FullOpacity;
    void FloatingContainerOnMouseLeave(object Object, MouseEventArgs e) => ApplyOpacity();

    double ApplyOpacity()
    {
        // The preference is read each time, so a change applies at the next mouse leave.
        return Opacity = LayoutPreferences.Instance.PanelsOpacity;
    }
}
