/*
 * A list-box item that works like a button. It follows its bound command's CanExecute to drive
 * IsEnabled, and turns a left press and release inside its own bounds into a Click routed event
 * followed by running the command. A left press captures the mouse and sets IsPressed. Moves while
 * captured set IsPressed by whether the pointer is inside the bounds. The release runs OnClick
 * only if the item is still pressed, and losing capture clears IsPressed. With no command set, a
 * completed click selects the item instead of relying on the list box's own mouse-down selection.
 */
using System;
using System.Windows;
using System.Windows.Input;

#nullable disable

namespace GarraRio.Wpf.Controls.MultiState;

using System.Windows.Controls;

using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Extensions;

/// <summary>
/// Implements ICommandSource so the static helpers below can read Command, CommandParameter and
/// CommandTarget through the interface.
/// </summary>
internal class MultiStateRowItemBase : ListBoxItem, ICommandSource
{
    protected static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

    /// <summary>
    /// The property name is taken from the lambda through GetPropertyNameFromTypedExpression. Every
    /// change runs OnCommandChanged, so the CanExecuteChanged subscription follows the current
    /// command.
    /// </summary>
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
        ((System.Linq.Expressions.Expression<Func<MultiStateRowItemBase, object>>)(o => o.Command)).GetPropertyNameFromTypedExpression(),
        typeof(object),
        typeof(MultiStateRowItemBase),
        new FrameworkPropertyMetadata((object)null, new PropertyChangedCallback(OnCommandChanged)));

    public ICommand Command
    {
        get { return (ICommand)base.GetValue(CommandProperty); }
        set { base.SetValue(CommandProperty, value); }
    }

    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
        ((System.Linq.Expressions.Expression<Func<MultiStateRowItemBase, object>>)(o => o.CommandParameter)).GetPropertyNameFromTypedExpression(),
        typeof(object),
        typeof(MultiStateRowItemBase));

    public object CommandParameter
    {
        get { return base.GetValue(CommandParameterProperty); }
        set { base.SetValue(CommandParameterProperty, value); }
    }

    /// <summary>
    /// Only RoutedCommand uses this target; when it is null the item itself becomes the target.
    /// </summary>
    public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.Register(
        ((System.Linq.Expressions.Expression<Func<MultiStateRowItemBase, object>>)(o => o.CommandTarget)).GetPropertyNameFromTypedExpression(),
        typeof(IInputElement),
        typeof(MultiStateRowItemBase),
        new FrameworkPropertyMetadata((object)null));

    public IInputElement CommandTarget
    {
        get { return (IInputElement)base.GetValue(CommandTargetProperty); }
        set { base.SetValue(CommandTargetProperty, value); }
    }

    private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((MultiStateRowItemBase)d).OnCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue);
    }

    /// <summary>
    /// Unhooking before hooking keeps the item listening to at most one command. When the command
    /// is set to null, UnhookCommand's UpdateCanExecute already sees Command as null, so CanExecute
    /// becomes true and the item is re-enabled.
    /// </summary>
    private void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
    {
        if (oldCommand != null)
        {
            this.UnhookCommand(oldCommand);
        }

        if (newCommand == null)
        {
            return;
        }

        this.HookCommand(newCommand);
    }

    private void UnhookCommand(ICommand command)
    {
        // CanExecuteChangedEventManager is a weak event manager, so the subscription does not keep
        // this item alive through the command.
        CanExecuteChangedEventManager.RemoveHandler(command, this.OnCanExecuteChanged);
        this.UpdateCanExecute();
    }

    private void HookCommand(ICommand command)
    {
        CanExecuteChangedEventManager.AddHandler(command, this.OnCanExecuteChanged);
        this.UpdateCanExecute();
    }

    private void OnCanExecuteChanged(object sender, EventArgs e)
    {
        this.UpdateCanExecute();
    }

    private void UpdateCanExecute()
    {
        this.CanExecute = this.Command == null || CanExecuteCommandSource(this);
    }

    /// <summary>
    /// Starts true, matching the default IsEnabled. The setter below writes IsEnabled only when
    /// this value actually changes.
    /// </summary>
    private bool _commandCanExecute = true;

    private bool CanExecute
    {
        get
        {
            return this._commandCanExecute;
        }
        set
        {
            if (value == this.CanExecute)
            {
                return;
            }
            this._commandCanExecute = value;
            base.IsEnabled = value;
        }
    }

    /// <summary>
    /// Called only after UpdateCanExecute has ruled out a null command. For a RoutedCommand with no
    /// target, the source itself is passed, so routing starts at this item; a plain ICommand
    /// receives only the parameter.
    /// </summary>
    private static bool CanExecuteCommandSource(ICommandSource commandSource)
    {
        var command = commandSource.Command;
        if (command == null)
        {
            return false;
        }
        var parameter = commandSource.CommandParameter;
        var inputElement = commandSource.CommandTarget;
        if (command is RoutedCommand routedCommand)
        {
            if (inputElement == null)
            {
                inputElement = commandSource as IInputElement;
            }
            return routedCommand.CanExecute(parameter, inputElement);
        }
        return command.CanExecute(parameter);
    }

    /// <summary>
    /// Bubbles, so a parent such as the list can handle clicks from every row.
    /// </summary>
    public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
        "Click",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler),
        typeof(MultiStateRowItemBase));

    public event RoutedEventHandler Click
    {
        add { base.AddHandler(MultiStateRowItemBase.ClickEvent, value); }
        remove { base.RemoveHandler(MultiStateRowItemBase.ClickEvent, value); }
    }

    /// <summary>
    /// Click is raised first, even when the command cannot run; ExecuteCommandSource checks
    /// CanExecute again before executing.
    /// </summary>
    protected virtual void OnClick()
    {
        base.RaiseEvent(new RoutedEventArgs(MultiStateRowItemBase.ClickEvent, this));
        ExecuteCommandSource(this);
    }

    private static void ExecuteCommandSource(ICommandSource commandSource)
    {
        var command = commandSource.Command;
        if (command == null) { return; }
        var parameter = commandSource.CommandParameter;
        var inputElement = commandSource.CommandTarget;
        if (command is RoutedCommand routedCommand)
        {
            if (inputElement == null)
            {
                inputElement = commandSource as IInputElement;
            }
            if (!routedCommand.CanExecute(parameter, inputElement)) { return; }
            routedCommand.Execute(parameter, inputElement);
        }
        else
        {
            if (!command.CanExecute(parameter)) { return; }
            command.Execute(parameter);
        }
    }

    /// <summary>
    /// Writable only through this key, which the protected setter and SetIsPressed use.
    /// </summary>
    internal static readonly DependencyPropertyKey IsPressedPropertyKey = DependencyProperty.RegisterReadOnly(
        ((System.Linq.Expressions.Expression<Func<MultiStateRowItemBase, object>>)(o => o.IsPressed)).GetPropertyNameFromTypedExpression(),
        typeof(bool),
        typeof(MultiStateRowItemBase),
        new FrameworkPropertyMetadata((object)false, new PropertyChangedCallback(OnIsPressedChanged)));

    public static readonly DependencyProperty IsPressedProperty = IsPressedPropertyKey.DependencyProperty;

    private static void OnIsPressedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    public bool IsPressed
    {
        get
        {
            var val = base.GetValue(MultiStateRowItemBase.IsPressedProperty);
            return val != null && (bool)val;
        }
        protected set { base.SetValue(MultiStateRowItemBase.IsPressedPropertyKey, value); }
    }

    /// <summary>
    /// The event is marked handled and the base is not called, so the ListBoxItem's own mouse-down
    /// selection does not happen. Focus is taken first, then capture, so the release is delivered
    /// here even if the pointer leaves. IsPressed is set only if capture succeeded.
    /// </summary>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        e.Handled = true;
        this.Focus();
        if (e.ButtonState == MouseButtonState.Pressed)
        {
            this.CaptureMouse();
            if (this.IsMouseCaptured)
            {
                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    if (!this.IsPressed)
                    {
                        this.SetIsPressed(true);
                    }
                }
                else
                {
                    this.ReleaseMouseCapture();
                }
            }
        }
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        e.Handled = true;
        // IsPressed must be read before ReleaseMouseCapture, because that raises LostMouseCapture,
        // whose handler clears IsPressed. Read afterwards, it would always be false and no click
        // would ever fire.
        var pressed = this.IsPressed;
        if (this.IsMouseCaptured)
        {
            this.ReleaseMouseCapture();
            if (pressed)
            {
                this.OnClick();
                // Selection happens here, on a completed click, only when no command is bound.
                if (this.Command == null)
                {
                    this.IsSelected = true;
                }
            }
        }
    }

    /// <summary>
    /// Right-button presses are swallowed without calling the base.
    /// </summary>
    protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
    {
        e.Handled = true;
    }

    protected override void OnPreviewMouseRightButtonUp(MouseButtonEventArgs e)
    {
        e.Handled = true;
    }

    protected override void OnLostMouseCapture(MouseEventArgs e)
    {
        e.Handled = true;
        // Ignores capture loss reported by other elements, so only this item losing capture clears
        // IsPressed.
        if (!Equals(e.OriginalSource, this))
        {
            return;
        }
        this.SetIsPressed(false);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        if (this.IsMouseCaptured && Mouse.PrimaryDevice.LeftButton == MouseButtonState.Pressed)
        {
            this.UpdateIsPressed();
        }
    }

    /// <summary>
    /// Bounds are inclusive. With ActualWidth 100, X = 100 counts as inside but X = 100.5 does not,
    /// so dragging out clears IsPressed and the release then produces no click.
    /// </summary>
    private void UpdateIsPressed()
    {
        var position = Mouse.PrimaryDevice.GetPosition(this);
        if (position.X >= 0 && position.X <= ActualWidth && position.Y >= 0 && position.Y <= ActualHeight)
        {
            if (this.IsPressed)
            {
                return;
            }
            this.SetIsPressed(true);
            return;
        }
        if (!this.IsPressed)
        {
            return;
        }
        this.SetIsPressed(false);
    }

    /// <summary>
    /// Clearing the value instead of setting false removes the local value, so the property falls
    /// back to its metadata default of false.
    /// </summary>
    private void SetIsPressed(bool pressed)
    {
        if (pressed)
        {
            this.SetValue(MultiStateRowItemBase.IsPressedPropertyKey, true);
        }
        else
        {
            this.ClearValue(MultiStateRowItemBase.IsPressedPropertyKey);
        }
    }
}
