/*
 * Base for a themed scroll bar control that exposes range, value and viewport as dependency
 * properties and drives two step buttons through up and down commands. The Minimum, Maximum and
 * Value callbacks copy their new values into private fields, which CanScrollUp and CanScrollDown
 * read. They then ask any RelayCommand held in UpCommand or DownCommand to raise
 * CanExecuteChanged. Assigning a command, directly or by subscribing to UpClick or DownClick,
 * hooks its CanExecuteChanged, builds a RepeatInputService around it and copies its CanExecute
 * result into UpCommandCanExecute or DownCommandCanExecute for the template to bind. Loaded and
 * Unloaded re-attach and detach those hooks.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using static Velbebex.MVVM.Extensions.ExpressionExtensions;
using Velbebex.Services.RepeatInput;



namespace GarraRio.Wpf.Controls.ScrollBars
{
    abstract partial class ThemedScrollBarBase : UserControl
    {
        /// <summary>
        /// Command last wired by UpCommandChanged, kept so its CanExecuteChanged handler can be
        /// removed when the property is replaced or the control unloads.
        /// </summary>
        ICommand upCommand;
        ICommand downCommand;

        /// <summary>
        /// Read-only key, so only this class and its subclasses can set Orientation, through the
        /// protected setter; it defaults to Horizontal.
        /// </summary>
        protected static readonly DependencyPropertyKey OrientationPropertyKey =
            DependencyProperty.RegisterReadOnly(GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(xyz => xyz.Orientation),
                typeof(Orientation), typeof(ThemedScrollBarBase), new UIPropertyMetadata(Orientation.Horizontal));

        public static readonly DependencyProperty OrientationProperty = OrientationPropertyKey.DependencyProperty;

        public Orientation Orientation
        {
            get => (Orientation) GetValue(OrientationProperty);
            protected set => SetValue(OrientationPropertyKey, value);
        }

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(xyz => xyz.Minimum), typeof(double),
                typeof(ThemedScrollBarBase), new PropertyMetadata(double.NaN, MinimumChanged));

        /// <summary>
        /// Copies the new Minimum into the field read by CanScrollDown, then lets any RelayCommand
        /// re-query CanExecute so the buttons update.
        /// </summary>
        static void MinimumChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            ThemedScrollBarBase scrollBar = (ThemedScrollBarBase)a;
            scrollBar.minimum = (double) b.NewValue;
            RefreshAutomaticCommands(scrollBar);
        }

        double minimum;

        public double Minimum
        {
            get => (double) GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(xyz => xyz.Maximum), typeof(double),
                typeof(ThemedScrollBarBase), new PropertyMetadata(double.NaN, MaximumChanged));

        static void MaximumChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            ThemedScrollBarBase scrollBar = (ThemedScrollBarBase)a;
            scrollBar.maximum = (double)b.NewValue;
            RefreshAutomaticCommands(scrollBar);
        }

        double maximum;

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// Value after coercion, written only by the coerce callback below; CanScrollUp and
        /// CanScrollDown compare it against the cached bounds.
        /// </summary>
        double currentValue;

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(xyz => xyz.Value), typeof(double),
                typeof(ThemedScrollBarBase), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => { }, (d, o) =>
                    {
                        // The change callback above is empty, so the field update and command
                        // refresh happen here during coercion. A non-double value or an owner that
                        // is not a scroll bar coerces to 0.
                        if (o is not double value) return 0;
                        var scrollBar = d as ThemedScrollBarBase;
                        if (scrollBar is null) return 0;
                        // Clamps to the range: with Minimum 0 and Maximum 100, 150 gives
                        // Min(100,150)=100 then Max(100,0)=100, and -5 gives Max(-5,0)=0. Min is
                        // applied before Max, so if Minimum exceeds Maximum the result is Minimum.
                        double d2 = Math.Max(Math.Min(scrollBar.Maximum, value), scrollBar.Minimum);
                        scrollBar.currentValue = d2;
                        RefreshAutomaticCommands(scrollBar);
                        return d2;
                    }));

        public double Value
        {
            get => (double) GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty ViewportSizeProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(xyz => xyz.ViewportSize), typeof(double),
                typeof(ThemedScrollBarBase), new PropertyMetadata(double.NaN));

        public double ViewportSize
        {
            get => (double)GetValue(ViewportSizeProperty);
            set => SetValue(ViewportSizeProperty, value);
        }

        /// <summary>
        /// No default value, so the command starts null and UpCommandChanged runs only when
        /// something is assigned.
        /// </summary>
        public static readonly DependencyProperty UpCommandProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(xyz => xyz.UpCommand), typeof(ICommand),
                typeof(ThemedScrollBarBase), new PropertyMetadata((PropertyChangedCallback)UpCommandChanged));

        public ICommand UpCommand
        {
            get => (ICommand) GetValue(UpCommandProperty);
            set => SetValue(UpCommandProperty, value);
        }

        static void UpCommandChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            if (a is ThemedScrollBarBase s) s.UpCommandChanged();
        }

        /// <summary>
        /// Detaches from the previous command and disposes its repeat service before wiring the new
        /// one, so an old command no longer updates UpCommandCanExecute.
        /// </summary>
        void UpCommandChanged()
        {
            if (upCommand is not null)
            {
                upCommand.CanExecuteChanged -= UpCommand_CanExecuteChanged;
                UpRepeatService?.Dispose();
            }

            if (UpCommand is not null)
            {
                upCommand = UpCommand;
                upCommand.CanExecuteChanged += UpCommand_CanExecuteChanged;
                UpRepeatService = new RepeatInputService(upCommand);

                // Seeds the flag at once, since CanExecuteChanged only reports later changes.
                UpCommandCanExecute = upCommand.CanExecute(null);
            }
        }

        public static readonly DependencyProperty DownCommandProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(xyz => xyz.DownCommand), typeof(ICommand),
                typeof(ThemedScrollBarBase), new PropertyMetadata((PropertyChangedCallback)DownCommandChanged));

        public ICommand DownCommand
        {
            get => (ICommand) GetValue(DownCommandProperty);
            set => SetValue(DownCommandProperty, value);
        }

        static void DownCommandChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            if (a is ThemedScrollBarBase s) s.DownCommandChanged();
        }

        /// <summary>
        /// Same sequence as UpCommandChanged, for the down button.
        /// </summary>
        void DownCommandChanged()
        {
            if (downCommand is not null)
            {
                downCommand.CanExecuteChanged -= DownCommand_CanExecuteChanged;
                DownRepeatService?.Dispose();
            }

            if (DownCommand is not null)
            {
                downCommand = DownCommand;
                DownRepeatService = new RepeatInputService(downCommand);
                downCommand.CanExecuteChanged += DownCommand_CanExecuteChanged;
                DownCommandCanExecute = downCommand.CanExecute(null);
            }
        }

        /// <summary>
        /// Only RelayCommand instances are told to re-query; other ICommand types must raise
        /// CanExecuteChanged themselves when the range or value changes.
        /// </summary>
        static void RefreshAutomaticCommands(ThemedScrollBarBase s)
        {
            if (s.DownCommand is RelayCommand downCommand) downCommand.RaiseCanExecuteChanged();
            if (s.UpCommand is RelayCommand upCommand) upCommand.RaiseCanExecuteChanged();
        }

        protected ThemedScrollBarBase()
        {
            Loaded += ThemedScrollBarBase_Loaded;
            Unloaded += ThemedScrollBarBase_Unloaded;
        }

        /// <summary>
        /// Removing before adding leaves exactly one subscription whether or not Unloaded ran
        /// first, so the handler never fires twice for one change.
        /// </summary>
        void ThemedScrollBarBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (upCommand is not null)
            {
                upCommand.CanExecuteChanged -= UpCommand_CanExecuteChanged;
                upCommand.CanExecuteChanged += UpCommand_CanExecuteChanged;
            }
            if (downCommand is not null)
            {
                downCommand.CanExecuteChanged -= DownCommand_CanExecuteChanged;
                downCommand.CanExecuteChanged += DownCommand_CanExecuteChanged;
            }
        }

        /// <summary>
        /// Detaching on unload stops the commands from calling into a control that has left the
        /// tree, and drops the reference to it that the handler holds.
        /// </summary>
        void ThemedScrollBarBase_Unloaded(object sender, RoutedEventArgs e)
        {
            if (upCommand is not null) upCommand.CanExecuteChanged -= UpCommand_CanExecuteChanged;
            if (downCommand is not null) downCommand.CanExecuteChanged -= DownCommand_CanExecuteChanged;
        }

        /// <summary>
        /// Reports false if no command has been stored yet.
        /// </summary>
        private void UpCommand_CanExecuteChanged(object sender, EventArgs e) => UpCommandCanExecute = upCommand?.CanExecute(null) ?? false;

        private void DownCommand_CanExecuteChanged(object sender, EventArgs e) => DownCommandCanExecute = downCommand?.CanExecute(null) ?? false;

        /// <summary>
        /// Exposed so the template can route button input to the repeat service; the private setter
        /// means only UpCommandChanged replaces it.
        /// </summary>
        public RepeatInputService UpRepeatService
        {
            get => (RepeatInputService) GetValue(UpRepeatServiceProperty);
            private set => SetValue(UpRepeatServiceProperty, value);
        }

        public static readonly DependencyProperty UpRepeatServiceProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(xyz => xyz.UpRepeatService), typeof(RepeatInputService),
                typeof(ThemedScrollBarBase), new PropertyMetadata(null, null));

        public RepeatInputService DownRepeatService
        {
            get => (RepeatInputService) GetValue(DownRepeatServiceProperty);
            private set => SetValue(DownRepeatServiceProperty, value);
        }

        public static readonly DependencyProperty DownRepeatServiceProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(xyz => xyz.DownRepeatService), typeof(RepeatInputService),
                typeof(ThemedScrollBarBase), new PropertyMetadata(null, null));

        /// <summary>
        /// Defaults to true, so the button stays enabled until a command is assigned and reports
        /// otherwise.
        /// </summary>
        public bool UpCommandCanExecute
        {
            get => (bool) GetValue(UpCommandCanExecuteProperty);
            set => SetValue(UpCommandCanExecuteProperty, value);
        }

        public static readonly DependencyProperty UpCommandCanExecuteProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<UpDownGroup>(xyz => xyz.UpCommandCanExecute),
                typeof(bool), typeof(ThemedScrollBarBase), new PropertyMetadata(true));

        public bool DownCommandCanExecute
        {
            get => (bool) GetValue(DownCommandCanExecuteProperty);
            set => SetValue(DownCommandCanExecuteProperty, value);
        }

        public static readonly DependencyProperty DownCommandCanExecuteProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedScrollBarBase>(xyz => xyz.DownCommandCanExecute),
                typeof(bool), typeof(ThemedScrollBarBase), new PropertyMetadata(true));

        /// <summary>
        /// Subscribing wraps the handler in a RelayCommand gated by CanScrollUp and replaces
        /// UpCommand, so only the latest handler is kept; removing any handler clears the command.
        /// </summary>
        public event RoutedEventHandler UpClick
        {
            add => UpCommand = new RelayCommand(value, CanScrollUp);
            remove => UpCommand = null;
        }

        /// <summary>
        /// Reads the cached fields, which stay 0 until the Maximum and Value callbacks run, so
        /// before then this is false. With Value 100 and Maximum 100 it is false; with Value 99 it
        /// is true.
        /// </summary>
        bool CanScrollUp() => currentValue < maximum;

        public event RoutedEventHandler DownClick
        {
            add => DownCommand = new RelayCommand(value, CanScrollDown);
            remove => DownCommand = null;
        }

        /// <summary>
        /// Mirror of CanScrollUp: Value 0 with Minimum 0 gives false, and Value 1 gives true.
        /// </summary>
        bool CanScrollDown() => currentValue > minimum;
    }
}
