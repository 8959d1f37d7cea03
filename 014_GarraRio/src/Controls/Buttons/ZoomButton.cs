/*
 * Round image button that repeats a bound command while the mouse is held down. A
 * RepeatInputService is built for the command in two cases: when RepeatCommand is set, or when the
 * control loads with a command but no service. The control then follows the command's
 * CanExecuteChanged and mirrors it in CommandCanExecute. Mouse down starts the service with the
 * current input modifiers, and mouse up stops it. Changing the command or unloading the control
 * unsubscribes from the command and disposes its service.
 */
using System.Windows;
using System.Windows.Input;
using Converters;
using Velbebex.MVVM.Extensions;
using static Velbebex.Services.Definitions.Buttons.ImageAndIconButtons;
using RepeatInputService = Velbebex.Services.RepeatInput.RepeatInputService;

namespace GarraRio.Wpf.Controls.Buttons;

internal sealed partial class ZoomButton : ImageButton
{
  public static readonly DependencyProperty RepeatCommandProperty =
    DependencyProperty.Register(
      ExpressionExtensions.GetPropertyNameFromTypedExpression<ZoomButton>(x => x.RepeatCommand),
      typeof(ICommand),
      typeof(ZoomButton),
      new PropertyMetadata(propertyChangedCallback:OnExeCommandChanged));

  public static readonly DependencyProperty RepeatServiceProperty =
    DependencyProperty.Register(
      ExpressionExtensions.GetPropertyNameFromTypedExpression<ZoomButton>(x => x.RepeatService),
      typeof(RepeatInputService),
      typeof(ZoomButton));

  /// <summary>
  /// Defaults to true, so the button counts as executable until a command reports otherwise.
  /// </summary>
  public static readonly DependencyProperty CommandCanExecuteProperty =
    DependencyProperty.Register(
      ExpressionExtensions.GetPropertyNameFromTypedExpression<ZoomButton>(x => x.CommandCanExecute),
      typeof(bool),
      typeof(ZoomButton),
      new PropertyMetadata(true));

  public ICommand RepeatCommand
  {
    get => (ICommand)GetValue(RepeatCommandProperty);
    set => SetValue(RepeatCommandProperty, value);
  }

  /// <summary>
  /// Runs on every RepeatCommand change. The old command is detached and its service disposed
  /// first, and a new service is built only for a non-null new command, so setting null just tears
  /// down.
  /// </summary>
  private static void OnExeCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
  {
    if (dependencyObject is ZoomButton zoomButton)
    {
      if (e.OldValue is ICommand oldCommand)
      {
        oldCommand.CanExecuteChanged -= zoomButton.OnCommandCanExecuteChanged;
      }

      zoomButton.RepeatService?.Dispose();
      zoomButton.RepeatService = null;
    }

    if(dependencyObject is not ZoomButton bt || bt.RepeatCommand is null)
    {
      return;
    }

    bt.CreateRepeatServiceFromCommand();
  }

  public RepeatInputService? RepeatService
  {
    get => (RepeatInputService?)GetValue(RepeatServiceProperty);
    set => SetValue(RepeatServiceProperty, value);
  }

  public bool CommandCanExecute
  {
    get => (bool)GetValue(CommandCanExecuteProperty);
    set => SetValue(CommandCanExecuteProperty, value);
  }

  public ZoomButton()
  {
    ImageHeight = ZoomButtonImageSize;
    CornerRadius = new CornerRadius(uniformRadius: CornerRadii.CornerRadiusCircle);
    ImageMargin = ButtonImageMarginNone;
    SnapsToDevicePixels = true;
    Unloaded += (_, _) => UnregisterListener();
    // An Unloaded teardown leaves the service null, so loading again rebuilds it for the command
    // that is still set.
    Loaded += (_, _) =>
    {
      if (RepeatCommand is not null && RepeatService is null)
      {
        CreateRepeatServiceFromCommand();
      }
    };
  }

  private void UnregisterListener()
  {
    if(RepeatCommand is null)
    {
      return;
    }

    RepeatCommand.CanExecuteChanged -= OnCommandCanExecuteChanged;
    RepeatService?.Dispose();
    RepeatService = null;
  }

  /// <summary>
  /// A null command reads as not executable.
  /// </summary>
  private void OnCommandCanExecuteChanged(object? sender, EventArgs e) => CommandCanExecute = RepeatCommand?.CanExecute(parameter: null) ?? false;

  private void CreateRepeatServiceFromCommand()
  {
    RepeatService = new RepeatInputService(RepeatCommand);
    // Reads the current state before subscribing, because CanExecuteChanged only reports later
    // changes.
    CommandCanExecute = RepeatCommand.CanExecute(parameter: null);
    RepeatCommand.CanExecuteChanged += OnCommandCanExecuteChanged;
  }

  protected override void OnMouseDown(MouseButtonEventArgs e)
  {
    base.OnMouseDown(e);
    RepeatService?.Start(InputModifiers.CurrentModifiers());
  }

  protected override void OnMouseUp(MouseButtonEventArgs e)
  {
    base.OnMouseUp(e);
    RepeatService?.Stop();
  }
}
