/*
 * A WPF content control with four commands (top up, top down, bottom up, bottom down) that exposes
 * each command's repeat service and can-execute state as dependency properties a template can bind
 * to. When the control loads with a DataContext, it subscribes to CanExecuteChanged for each
 * non-null command, wraps the command in a new RepeatInputService and records its current
 * CanExecute result. Unloaded repeats the DataContext check, removes those subscriptions and
 * disposes the services. Mouse wheel input is handled separately: the pointer's height picks the
 * top or bottom pair and the wheel direction picks up or down.
 */
using Converters;
using Velbebex.Interfaces;
using Velbebex.Services.RepeatInput;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace GarraRio.Wpf.Controls
{
    internal sealed partial class DoubleUpDownGroup : ContentControl
    {
        /// <summary>
        /// Registered without metadata, so the default is null; nothing in this class reads or
        /// writes it.
        /// </summary>
        public static readonly DependencyProperty ContainerControlProperty =
            DependencyProperty.Register(nameof(ContainerControl), typeof(UserControl), typeof(DoubleUpDownGroup));

        public UserControl ContainerControl
        {
            get { return (UserControl)GetValue(ContainerControlProperty); }
            set { SetValue(ContainerControlProperty, value); }
        }

        /// <summary>
        /// The four commands are read only in OnLoaded, OnUnloaded and the wheel handler. Their
        /// CanExecute tracking and repeat services therefore reflect whichever commands are set
        /// when Loaded fires.
        /// </summary>
        public static readonly DependencyProperty TopUpCommandProperty =
            DependencyProperty.Register(nameof(TopUpCommand), typeof(ICommand), typeof(DoubleUpDownGroup));

        public ICommand TopUpCommand
        {
            get { return (ICommand)GetValue(TopUpCommandProperty); }
            set { SetValue(TopUpCommandProperty, value); }
        }

        public static readonly DependencyProperty TopDownCommandProperty =
            DependencyProperty.Register(nameof(TopDownCommand), typeof(ICommand), typeof(DoubleUpDownGroup));

        public ICommand TopDownCommand
        {
            get { return (ICommand)GetValue(TopDownCommandProperty); }
            set { SetValue(TopDownCommandProperty, value); }
        }

        public static readonly DependencyProperty BottomUpCommandProperty =
            DependencyProperty.Register(nameof(BottomUpCommand), typeof(ICommand), typeof(DoubleUpDownGroup));

        public ICommand BottomUpCommand
        {
            get { return (ICommand)GetValue(BottomUpCommandProperty); }
            set { SetValue(BottomUpCommandProperty, value); }
        }

        public static readonly DependencyProperty BottomDownCommandProperty =
            DependencyProperty.Register(nameof(BottomDownCommand), typeof(ICommand), typeof(DoubleUpDownGroup));

        public ICommand BottomDownCommand
        {
            get { return (ICommand)GetValue(BottomDownCommandProperty); }
            set { SetValue(BottomDownCommandProperty, value); }
        }

        /// <summary>
        /// The default comes from CornerRadii.CornerRadiusNormal and applies as a uniform radius to
        /// all four corners.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(DoubleUpDownGroup),
                new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusNormal)));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(DoubleUpDownGroup),
                new UIPropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty ShowBorderProperty =
            DependencyProperty.Register(nameof(ShowBorder), typeof(bool), typeof(DoubleUpDownGroup),
                new UIPropertyMetadata(true));

        public bool ShowBorder
        {
            get { return (bool)GetValue(ShowBorderProperty); }
            set { SetValue(ShowBorderProperty, value); }
        }

        /// <summary>
        /// Typed as int with a default of 11, so any value set or bound here must be an integer,
        /// not a double.
        /// </summary>
        public static readonly DependencyProperty UpDownButtonWidthProperty =
            DependencyProperty.Register(nameof(UpDownButtonWidth), typeof(int), typeof(DoubleUpDownGroup),
                new UIPropertyMetadata(11));

        public int UpDownButtonWidth
        {
            get { return (int)GetValue(UpDownButtonWidthProperty); }
            set { SetValue(UpDownButtonWidthProperty, value); }
        }

        /// <summary>
        /// The four repeat services start null and are assigned only in OnLoaded, one per non-null
        /// command, each wrapping that command.
        /// </summary>
        public static readonly DependencyProperty TopUpRepeatServiceProperty =
            DependencyProperty.Register(nameof(TopUpRepeatService), typeof(RepeatInputService), typeof(DoubleUpDownGroup));

        public RepeatInputService TopUpRepeatService
        {
            get { return (RepeatInputService)GetValue(TopUpRepeatServiceProperty); }
            set { SetValue(TopUpRepeatServiceProperty, value); }
        }

        public static readonly DependencyProperty BottomUpRepeatServiceProperty =
            DependencyProperty.Register(nameof(BottomUpRepeatService), typeof(RepeatInputService), typeof(DoubleUpDownGroup));

        public RepeatInputService BottomUpRepeatService
        {
            get { return (RepeatInputService)GetValue(BottomUpRepeatServiceProperty); }
            set { SetValue(BottomUpRepeatServiceProperty, value); }
        }

        public static readonly DependencyProperty TopDownRepeatServiceProperty =
            DependencyProperty.Register(nameof(TopDownRepeatService), typeof(RepeatInputService), typeof(DoubleUpDownGroup));

        public RepeatInputService TopDownRepeatService
        {
            get { return (RepeatInputService)GetValue(TopDownRepeatServiceProperty); }
            set { SetValue(TopDownRepeatServiceProperty, value); }
        }

        public static readonly DependencyProperty BottomDownRepeatServiceProperty =
            DependencyProperty.Register(nameof(BottomDownRepeatService), typeof(RepeatInputService), typeof(DoubleUpDownGroup));

        public RepeatInputService BottomDownRepeatService
        {
            get { return (RepeatInputService)GetValue(BottomDownRepeatServiceProperty); }
            set { SetValue(BottomDownRepeatServiceProperty, value); }
        }

        /// <summary>
        /// The flags default to true and are updated only for commands that exist at load time.
        /// With TopUpCommand null when Loaded fires, TopUpCommandCanExecute stays true.
        /// </summary>
        public static readonly DependencyProperty TopUpCommandCanExecuteProperty =
            DependencyProperty.Register(nameof(TopUpCommandCanExecute), typeof(bool), typeof(DoubleUpDownGroup),
                new PropertyMetadata(true));

        public bool TopUpCommandCanExecute
        {
            get { return (bool)GetValue(TopUpCommandCanExecuteProperty); }
            set { SetValue(TopUpCommandCanExecuteProperty, value); }
        }

        public static readonly DependencyProperty BottomUpCommandCanExecuteProperty =
            DependencyProperty.Register(nameof(BottomUpCommandCanExecute), typeof(bool), typeof(DoubleUpDownGroup),
                new PropertyMetadata(true));

        public bool BottomUpCommandCanExecute
        {
            get { return (bool)GetValue(BottomUpCommandCanExecuteProperty); }
            set { SetValue(BottomUpCommandCanExecuteProperty, value); }
        }

        public static readonly DependencyProperty TopDownCommandCanExecuteProperty =
            DependencyProperty.Register(nameof(TopDownCommandCanExecute), typeof(bool), typeof(DoubleUpDownGroup),
                new PropertyMetadata(true));

        public bool TopDownCommandCanExecute
        {
            get { return (bool)GetValue(TopDownCommandCanExecuteProperty); }
            set { SetValue(TopDownCommandCanExecuteProperty, value); }
        }

        public static readonly DependencyProperty BottomDownCommandCanExecuteProperty =
            DependencyProperty.Register(nameof(BottomDownCommandCanExecute), typeof(bool), typeof(DoubleUpDownGroup),
                new PropertyMetadata(true));

        public bool BottomDownCommandCanExecute
        {
            get { return (bool)GetValue(BottomDownCommandCanExecuteProperty); }
            set { SetValue(BottomDownCommandCanExecuteProperty, value); }
        }

        /// <summary>
        /// All wiring is deferred to Loaded and Unloaded. WPF can raise Loaded again when the
        /// control re-enters the visual tree, and each time fresh services and subscriptions are
        /// created.
        /// </summary>
        public DoubleUpDownGroup()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Each handler queries CanExecute with a null parameter. If the command property has since
        /// become null, the `?.` and `??` chain sets the flag to false.
        /// </summary>
        private void TopUpCommand_CanExecuteChanged(object sender, System.EventArgs e) => TopUpCommandCanExecute = TopUpCommand?.CanExecute(null) ?? false;

        private void BottomUpCommand_CanExecuteChanged(object sender, System.EventArgs e) => BottomUpCommandCanExecute = BottomUpCommand?.CanExecute(null) ?? false;

        private void TopDownCommand_CanExecuteChanged(object sender, System.EventArgs e) => TopDownCommandCanExecute = TopDownCommand?.CanExecute(null) ?? false;

        private void BottomDownCommand_CanExecuteChanged(object sender, System.EventArgs e) => BottomDownCommandCanExecute = BottomDownCommand?.CanExecute(null) ?? false;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Without a DataContext nothing is wired: the flags keep their defaults and the repeat
            // services stay null.
            if (DataContext is null)
                return;

            if (TopUpCommand is not null)
            {
                TopUpCommand.CanExecuteChanged += TopUpCommand_CanExecuteChanged;
                TopUpRepeatService = new(TopUpCommand);
                // The flag is seeded here because CanExecuteChanged only reports changes made
                // after the subscription.
                TopUpCommandCanExecute = TopUpCommand.CanExecute(null);
            }

            if (BottomUpCommand is not null)
            {
                BottomUpRepeatService = new(BottomUpCommand);
                BottomUpCommand.CanExecuteChanged += BottomUpCommand_CanExecuteChanged;
                BottomUpCommandCanExecute = BottomUpCommand.CanExecute(null);
            }

            if (TopDownCommand is not null)
            {
                TopDownRepeatService = new(TopDownCommand);
                TopDownCommand.CanExecuteChanged += TopDownCommand_CanExecuteChanged;
                TopDownCommandCanExecute = TopDownCommand.CanExecute(null);
            }

            if (BottomDownCommand is not null)
            {
                BottomDownRepeatService = new(BottomDownCommand);
                BottomDownCommand.CanExecuteChanged += BottomDownCommand_CanExecuteChanged;
                BottomDownCommandCanExecute = BottomDownCommand.CanExecute(null);
            }
        }


        /// <summary>
        /// OnUnloaded mirrors OnLoaded. Each command that is currently non-null is unsubscribed,
        /// and its service is disposed through `?.` because it may never have been created.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is null)
                return;

            if (TopUpCommand is not null)
            {
                TopUpCommand.CanExecuteChanged -= TopUpCommand_CanExecuteChanged;
                TopUpRepeatService?.Dispose();
            }

            if (BottomUpCommand is not null)
            {
                BottomUpCommand.CanExecuteChanged -= BottomUpCommand_CanExecuteChanged;
                BottomUpRepeatService?.Dispose();
            }

            if (TopDownCommand is not null)
            {
                TopDownCommand.CanExecuteChanged -= TopDownCommand_CanExecuteChanged;
                TopDownRepeatService?.Dispose();
            }

            if (BottomDownCommand is not null)
            {
                BottomDownCommand.CanExecuteChanged -= BottomDownCommand_CanExecuteChanged;
                BottomDownRepeatService?.Dispose();
            }
        }

        /// <summary>
        /// The handler overrides the preview (tunnelling) stage, so it sees the wheel before child
        /// elements do.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // The position is taken relative to this control, so y runs from 0 at its top edge to
            // ActualHeight at its bottom.
            var y = e.MouseDevice.GetPosition(this).Y;

            // Only the upper third counts as the top area. With ActualHeight 60, t is 20: y = 15
            // goes to the top commands, while y = 20 and y = 45 go to the bottom commands.
            var t = ActualHeight / 3.0;

            if (y < t)
            {
                // A positive Delta means the wheel moved away from the user and runs the up
                // command. Zero or negative runs the down command. The command parameter is
                // whatever InputModifiers.CurrentModifiers() returns, and Execute is called
                // directly rather than through the repeat services or the CanExecute flags.
                if (e.Delta > 0)
                    TopUpCommand?.Execute(InputModifiers.CurrentModifiers());
                else
                    TopDownCommand?.Execute(InputModifiers.CurrentModifiers());
            }
            else
            {
                // The bottom pair follows the same sign rule as the top pair.
                if (e.Delta > 0)
                    BottomUpCommand?.Execute(InputModifiers.CurrentModifiers());
                else
                    BottomDownCommand?.Execute(InputModifiers.CurrentModifiers());
            }

            // The event is marked handled even when the chosen command is null. Because this is
            // the preview stage, the bubbling MouseWheel is suppressed as well, so an enclosing
            // ScrollViewer does not scroll while the pointer is over this control.
            e.Handled = true;
        }
    }
}
