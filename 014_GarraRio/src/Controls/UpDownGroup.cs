/*
 * A WPF content control that exposes an up and a down command, wraps each in a RepeatInputService
 * and mirrors each command's CanExecute into a bindable bool. Setting either command property
 * unhooks the previously remembered command and disposes its repeat service, then hooks the new
 * one and seeds its CanExecute flag. Unloaded detaches the handlers and drops both services, and
 * Loaded rebuilds them from the remembered command fields. The mouse wheel runs one of the two
 * commands at most once per 300 ms of event time, and a second class supplies themed images from a
 * shared cache.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Converters;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.RepeatInput;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Controls;

internal sealed partial class UpDownGroup : ContentControl
{

    /// <summary>
    /// Timestamp of the last wheel event that ran a command; it starts at 0 and is compared with
    /// InputEventArgs.Timestamp, which counts milliseconds.
    /// </summary>
    private int _lastScrollTimestamp;
    /// <summary>
    /// Kept apart from the UpCommand property so the old command can still be unhooked after the
    /// property already holds the new value, and so Loaded can reattach it.
    /// </summary>
    private ICommand? _upCommand;
    /// <summary>
    /// Registered without metadata, so it defaults to null.
    /// </summary>
    public static readonly DependencyProperty ContainerControlProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.ContainerControl), typeof(UserControl), typeof(UpDownGroup));
    public UserControl? ContainerControl
    {
        get => (UserControl?)GetValue(ContainerControlProperty);
        set => SetValue(ContainerControlProperty, value);
    }


    /// <summary>
    /// The callback ignores the old and new values in its arguments; HandleUpCommandChanged reads
    /// the current value straight from the property.
    /// </summary>
    public static readonly DependencyProperty UpCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.UpCommand), typeof(ICommand), typeof(UpDownGroup), new PropertyMetadata(new PropertyChangedCallback((a, b) => (a as UpDownGroup)?.HandleUpCommandChanged())));
    public ICommand? UpCommand
    {
        get => (ICommand?)GetValue(UpCommandProperty);
        set => SetValue(UpCommandProperty, value);
    }
    /// <summary>
    /// The old command is detached first, so it stops writing UpCommandCanExecute once it has been
    /// replaced.
    /// </summary>
    private void HandleUpCommandChanged()
    {
        if (_upCommand != null)
        {
            _upCommand.CanExecuteChanged -= OnUpCommandCanExecuteChanged;
            UpRepeatService?.Dispose();
        }
        if (UpCommand != null)
        {
            _upCommand = UpCommand;
            _upCommand.CanExecuteChanged += OnUpCommandCanExecuteChanged;
            UpRepeatService = new RepeatInputService(_upCommand);
            // Seeds the flag here because CanExecuteChanged only reports later changes; the query
            // passes a null parameter.
            UpCommandCanExecute = _upCommand.CanExecute(null);
        }
    }


    private ICommand? _downCommand;
    public static readonly DependencyProperty DownCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.DownCommand), typeof(ICommand), typeof(UpDownGroup), new PropertyMetadata(new PropertyChangedCallback((a, b) => (a as UpDownGroup)?.HandleDownCommandChanged())));
    public ICommand? DownCommand
    {
        get => (ICommand?)GetValue(DownCommandProperty);
        set => SetValue(DownCommandProperty, value);
    }
    /// <summary>
    /// Same steps as HandleUpCommandChanged, for the down command and its own field, handler and
    /// service.
    /// </summary>
    private void HandleDownCommandChanged()
    {
        if (_downCommand != null)
        {
            _downCommand.CanExecuteChanged -= OnDownCommandCanExecuteChanged;
            DownRepeatService?.Dispose();
        }
        if (DownCommand != null)
        {
            _downCommand = DownCommand;
            _downCommand.CanExecuteChanged += OnDownCommandCanExecuteChanged;
            DownRepeatService = new RepeatInputService(_downCommand);
            DownCommandCanExecute = _downCommand.CanExecute(null);
        }
    }


    /// <summary>
    /// Both visibility flags default to true, so both buttons show unless a caller turns one off.
    /// </summary>
    public static readonly DependencyProperty UpVisibleProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.UpVisible), typeof(bool), typeof(UpDownGroup), new PropertyMetadata(true));
    public bool UpVisible
    {
        get => (bool)GetValue(UpVisibleProperty);
        set => SetValue(UpVisibleProperty, value);
    }

    public static readonly DependencyProperty DownVisibleProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.DownVisible), typeof(bool), typeof(UpDownGroup), new PropertyMetadata(true));
    public bool DownVisible
    {
        get => (bool)GetValue(DownVisibleProperty);
        set => SetValue(DownVisibleProperty, value);
    }

    /// <summary>
    /// Default comes from the shared CornerRadii.CornerRadiusNormal value, applied to all four
    /// corners.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.CornerRadius), typeof(CornerRadius), typeof(UpDownGroup), new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusNormal)));
    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.IsSelected), typeof(bool), typeof(UpDownGroup), new UIPropertyMetadata(false));
    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public static readonly DependencyProperty ShowBorderProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.ShowBorder), typeof(bool), typeof(UpDownGroup), new UIPropertyMetadata(true));
    public bool ShowBorder
    {
        get => (bool)GetValue(ShowBorderProperty);
        set => SetValue(ShowBorderProperty, value);
    }

    /// <summary>
    /// Defaults to 27.
    /// </summary>
    public static readonly DependencyProperty UpDownButtonWidthProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.UpDownButtonWidth), typeof(int), typeof(UpDownGroup), new UIPropertyMetadata(27));
    public int UpDownButtonWidth
    {
        get => (int)GetValue(UpDownButtonWidthProperty);
        set => SetValue(UpDownButtonWidthProperty, value);
    }

    /// <summary>
    /// Exposed as a dependency property so a template can bind to it; it stays null until a command
    /// is set or the control loads with a remembered command.
    /// </summary>
    public static readonly DependencyProperty UpRepeatServiceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.UpRepeatService), typeof(RepeatInputService), typeof(UpDownGroup));
    public RepeatInputService? UpRepeatService
    {
        get => (RepeatInputService?)GetValue(UpRepeatServiceProperty);
        set => SetValue(UpRepeatServiceProperty, value);
    }

    public static readonly DependencyProperty DownRepeatServiceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.DownRepeatService), typeof(RepeatInputService), typeof(UpDownGroup));
    public RepeatInputService? DownRepeatService
    {
        get => (RepeatInputService?)GetValue(DownRepeatServiceProperty);
        set => SetValue(DownRepeatServiceProperty, value);
    }

    /// <summary>
    /// Defaults to true, so the up button counts as enabled before any command has been set.
    /// </summary>
    public static readonly DependencyProperty UpCommandCanExecuteProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.UpCommandCanExecute), typeof(bool), typeof(UpDownGroup), new PropertyMetadata(true));
    public bool UpCommandCanExecute
    {
        get => (bool)GetValue(UpCommandCanExecuteProperty);
        set => SetValue(UpCommandCanExecuteProperty, value);
    }

    public static readonly DependencyProperty DownCommandCanExecuteProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(c => c.DownCommandCanExecute), typeof(bool), typeof(UpDownGroup), new PropertyMetadata(true));
    public bool DownCommandCanExecute
    {
        get => (bool)GetValue(DownCommandCanExecuteProperty);
        set => SetValue(DownCommandCanExecuteProperty, value);
    }

    /// <summary>
    /// Lifecycle handlers let the control release and restore its command hooks as it leaves and
    /// re-enters the visual tree.
    /// </summary>
    public UpDownGroup()
    {
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// Removing the handler stops the command's CanExecuteChanged event from keeping a reference to
    /// this control; the services are disposed and cleared so OnLoaded builds fresh ones, while
    /// _upCommand and _downCommand are kept for that.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (_upCommand != null)
        {
            _upCommand.CanExecuteChanged -= OnUpCommandCanExecuteChanged;
            UpRepeatService?.Dispose();
            UpRepeatService = null;
        }
        if (_downCommand != null)
        {
            _downCommand.CanExecuteChanged -= OnDownCommandCanExecuteChanged;
            DownRepeatService?.Dispose();
            DownRepeatService = null;
        }
    }

    /// <summary>
    /// Restores what OnUnloaded removed, using the remembered command fields; ??= keeps a repeat
    /// service that HandleUpCommandChanged has already created.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (_upCommand != null)
        {
            _upCommand.CanExecuteChanged += OnUpCommandCanExecuteChanged;
            UpRepeatService ??= new RepeatInputService(_upCommand);
        }
        if (_downCommand != null)
        {
            _downCommand.CanExecuteChanged += OnDownCommandCanExecuteChanged;
            DownRepeatService ??= new RepeatInputService(_downCommand);
        }
    }

    /// <summary>
    /// Re-queries the command with a null parameter and falls back to false if no command is
    /// remembered.
    /// </summary>
    private void OnUpCommandCanExecuteChanged(object? sender, EventArgs e) => UpCommandCanExecute = _upCommand?.CanExecute(null) ?? false;

    private void OnDownCommandCanExecuteChanged(object? sender, EventArgs e) => DownCommandCanExecute = _downCommand?.CanExecute(null) ?? false;

    /// <summary>
    /// Throttles by event time: with events at 1000, 1200 and 1350, the 1200 one gives a delay of
    /// 200 and is ignored without moving the stored timestamp, while 1350 gives 350 and runs. A
    /// positive Delta runs UpCommand; zero or negative runs DownCommand, each receiving the current
    /// key modifiers as parameter.
    /// </summary>
    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
        var delay = e.Timestamp - _lastScrollTimestamp;
        if (delay > 300)
        {
            _lastScrollTimestamp = e.Timestamp;
            if (e.Delta > 0)
                UpCommand?.Execute(InputModifiers.CurrentModifiers());
            else
                DownCommand?.Execute(InputModifiers.CurrentModifiers());
        }
        // Marked handled even when throttled, so the wheel never reaches an enclosing scroll
        // viewer while over this control.
        e.Handled = true;
    }
}


/// <summary>
/// Themed image for the up/down buttons; the base class receives delegates to subscribe and
/// unsubscribe from the cache's CacheChanged event.
/// </summary>
internal sealed class UpDownImage : ThemedImageBase
{
    /// <summary>
    /// Static, so the cache is resolved from the IoC container once for the type, under a key read
    /// from the string table, and shared by every instance.
    /// </summary>
    protected static readonly ThemedImageCache imageCache = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<ThemedImageCache>(StringTable.GetString(40338));

    public UpDownImage()
        : base(handler => imageCache.CacheChanged += handler, handler => imageCache.CacheChanged -= handler)
    {
    }

    /// <summary>
    /// Passes no colour override, so the cached image for the given name and state is returned as
    /// is.
    /// </summary>
    protected override BitmapSource GetImage(string name, ThemedIconState state)
    {
        return imageCache.GetImage(name, state, default(Velbebex.Common.Types.Drawing.Color?));
    }

}
