/*
 * Shows an engineering number from the bound view model and opens a popup keypad to edit it. Setup
 * needs a view model and resolved bindings on both ValueSource and RangeSource. It then reads the
 * source property names from those bindings and builds a CalculatorInputReactor typed on the view
 * model. It rebinds the slider and the display text to the same properties and subscribes to
 * property, culture and error changes. Keys, wheel and keypad clicks on the popup become string
 * tokens fed into the reactor, whose events update the popup display. Closing the popup can commit
 * the value and write a rounded copy back by reflection. Setup and cleanup share _gate and
 * _compositeDisposable.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Converters;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Controls.Common;
using GarraRio.Wpf.Helpers;
using GarraRio.Wpf.Helpers.PopupService;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    ///     A calculator for settings an EngineeringValue value.
    /// </summary>
    internal sealed partial class CalculatorTextBox
    {
        /// <summary>
        /// Changing this reruns SetupIfLoaded. Setup reads the binding on this property, not its
        /// value, to learn which view model property to edit.
        /// </summary>
        public static readonly DependencyProperty ValueSourceProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.ValueSource),
                                        typeof(EngineeringNumber),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(OnPropertyChanged));

        public static readonly DependencyProperty HasChoicesProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.HasChoices),
                                        typeof(bool),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty ChoicesProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.Choices),
                                        typeof(ISynchronizedCollection<ViewModelBase>),
                                        typeof(CalculatorTextBox),
                                        null);

        /// <summary>
        /// Changing this also reruns SetupIfLoaded. The source property name of its binding becomes
        /// _buttonIdentifier, which feeds the slider range and the reactor.
        /// </summary>
        public static readonly DependencyProperty RangeSourceProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.RangeSource),
                                        typeof(IRange<EngineeringNumber>),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(OnPropertyChanged));

        /// <summary>
        /// Read only during setup: false hides the slider instead of binding it.
        /// </summary>
        public static readonly DependencyProperty HasSliderProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.HasSlider),
                                        typeof(bool),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(true));

        public static readonly DependencyProperty ForcePosNegProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.ForcePosNeg),
                                        typeof(bool),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(false));

        /// <summary>
        /// The registered name is taken from UpDownGroup's UpCommand property. It runs on the Up
        /// key and on an upward mouse wheel while the popup is open.
        /// </summary>
        public static readonly DependencyProperty UpCommandProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(t => t.UpCommand),
                                        typeof(ICommand),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata());

        /// <summary>
        /// The registered name is taken from UpDownGroup's DownCommand property. It runs on the
        /// Down key and on a downward mouse wheel.
        /// </summary>
        public static readonly DependencyProperty DownCommandProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(t => t.DownCommand),
                                        typeof(ICommand),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata());

        public static readonly DependencyProperty SignificantFiguresSliderProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.SignificantFiguresSlider),
                                        typeof(int),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(4));

        /// <summary>
        /// Defaults to 3. The change callback copies the value into _digitCountDecimalPlaces, which
        /// the decimal-places format reads through a lambda, so the new count applies at the next
        /// formatting without a rebuild.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesCalculatorProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.DecimalPlacesCalculator),
                                        typeof(int),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(3, OnDecimalPlacesCalculatorChanged));

        /// <summary>
        /// Defaults to 4. The change callback copies the value into _digitCountSignificantFigures,
        /// which the significant-figures format reads lazily.
        /// </summary>
        public static readonly DependencyProperty SignificantFiguresTextBoxProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.SignificantFiguresTextBox),
                                        typeof(int),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(4, OnSignificantFiguresTextBoxChanged));

        /// <summary>
        /// When true, OnDeactivated writes a rounded copy of the value back to the view model
        /// instead of the value as it stands.
        /// </summary>
        public static readonly DependencyProperty RoundOnCloseProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.RoundOnClose),
                                        typeof(bool),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(true));

        public static readonly DependencyProperty UseThousandSeparatorProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.UseThousandSeparator),
                                        typeof(bool),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(false));

        public static readonly DependencyProperty TextPaddingProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.TextPadding),
                                        typeof(Thickness),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(new Thickness(2, 2, 2, 2)));

        /// <summary>
        /// Passed to the reactor when it is created during setup. OnDeactivated also reads it at
        /// close time to decide whether to commit.
        /// </summary>
        public static readonly DependencyProperty CommitModelProperty =
            DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(t => t.CommitModel),
                                        typeof(CalculatorCommitModel),
                                        typeof(CalculatorTextBox),
                                        new PropertyMetadata(default(CalculatorCommitModel)));

        /// <summary>
        /// Resolved once when the type is initialized and shared by every instance.
        /// </summary>
        private static readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();

        private static readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();

        private static readonly IPopupService _popupService = VelbebexIoC.Default.Resolve<IPopupService>();

        /// <summary>
        /// Holds the reactor, its event detachment and the Rx subscriptions of one setup.
        /// CleanupIfLoaded clears it so the next setup starts empty.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new();

        /// <summary>
        /// Captured once per instance from the current culture. It is used both as the dot button's
        /// caption and as the token that button sends.
        /// </summary>
        private readonly string _decimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

        /// <summary>
        /// Serializes setup and cleanup. OnDataContextChanged holds it while calling methods that
        /// enter it again on the same thread, which System.Threading.Lock allows because it is
        /// reentrant.
        /// </summary>
        private readonly Lock _gate = new();

        /// <summary>
        /// Created in the constructor with a lambda over _digitCountSignificantFigures. It is used
        /// for the display converter and for rounding on close.
        /// </summary>
        private readonly INumberFormatSignificantFigures _numberFormatSignificantFigures;

        /// <summary>
        /// Created with a lambda over _digitCountDecimalPlaces. Its precision function is also
        /// handed to the reactor.
        /// </summary>
        private readonly INumberFormatSiDecimalPlaces _numberFormatSiDecimalPlaces;

        /// <summary>
        /// The DataContext when it is a ViewModelBase. If it is null, setup does nothing.
        /// </summary>
        private ViewModelBase? _assignedViewModel;

        /// <summary>
        /// Name of the view model property that ValueSource is bound to. Every read, write, refresh
        /// and error check for the value goes through this name.
        /// </summary>
        private string? _boxIdentifier;

        /// <summary>
        /// Name of the view model property that RangeSource is bound to.
        /// </summary>
        private string? _buttonIdentifier;

        /// <summary>
        /// Non-null while a popup is open. Calculator refuses to open another, and OnDeactivated
        /// sets it back to null.
        /// </summary>
        private PopupWindow? _calculator;

        /// <summary>
        /// Built per setup for the runtime type of the view model. It receives input tokens and
        /// raises ValueChanged and UnitChanged.
        /// </summary>
        private IReactor? _calculatorInputReactor;

        /// <summary>
        /// Tracked from key events on the popup only, so a Shift held before the popup took focus
        /// is not seen. Used to pick the letter case.
        /// </summary>
        private bool _leftShiftPressed;

        /// <summary>
        /// Set only after a setup has fully run and cleared by cleanup. It stops repeated Loaded or
        /// property-change callbacks from binding and subscribing twice.
        /// </summary>
        private bool _isLoaded;

        private bool _rightShiftPressed;

        /// <summary>
        /// Reflected property on the view model's runtime type, looked up by _buttonIdentifier
        /// during setup.
        /// </summary>
        private PropertyInfo? _propertyInfo;

        /// <summary>
        /// Gates the minus and plus keys in OnKeyDown.
        /// </summary>
        private bool _signEnabled;

        /// <summary>
        /// When true, rounding on close uses the decimal-places format, and the decimal-separator
        /// keys are ignored.
        /// </summary>
        private bool _useUnitButtons;

        /// <summary>
        /// Starts at the DecimalPlacesCalculator default so formatting matches before any change
        /// callback fires.
        /// </summary>
        private int _digitCountDecimalPlaces = 3;

        /// <summary>
        /// Starts at the SignificantFiguresTextBox default of 4.
        /// </summary>
        private int _digitCountSignificantFigures = 4;

        private string? _prefix;

        /// <summary>
        /// Wires the events that drive setup and cleanup and builds the two number formats that
        /// setup and rounding depend on.
        /// </summary>
        public CalculatorTextBox()
        {
            InitializeComponent();
            // Subscribed first so that a DataContext set right after construction still reaches
            // setup.
            DataContextChanged += OnDataContextChanged;
            // The formats take lambdas rather than values, so later changes to the digit-count
            // fields are picked up without recreating them.
            _numberFormatSignificantFigures = NumberFormatSignificantFigures.CreateSignificantFigures(() => _digitCountSignificantFigures, _localizer.GetString(L.Precision));
            _numberFormatSiDecimalPlaces = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => _digitCountDecimalPlaces, _localizer.GetString(L.Precision));

            // Shows the culture's separator, for example "," under a German culture.
            ButtonDot.Content = _decimalSeparator;
            // Slider moves reset the reactor with false, whereas opening the popup resets it with
            // true.
            RangeSlider.NumberChanged += OnRangeSliderNumberChanged;
            // Setup may not succeed here if bindings are unresolved. The property and DataContext
            // callbacks retry it later.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        ///     The source value that should be modified.
        /// </summary>
        public EngineeringNumber ValueSource
        {
            get => (EngineeringNumber)GetValue(ValueSourceProperty);
            set => SetValue(ValueSourceProperty, value);
        }

        /// <summary>
        /// Has preset for measurement.
        /// </summary>
        public bool HasChoices
        {
            get => (bool)GetValue(HasChoicesProperty);
            set => SetValue(HasChoicesProperty, value);
        }

        /// <summary>
        /// The options for setting the value.
        /// </summary>
        public ISynchronizedCollection<ViewModelBase>? Choices
        {
            get => (ISynchronizedCollection<ViewModelBase>)GetValue(ChoicesProperty);
            set => SetValue(ChoicesProperty, value);
        }

        /// <summary>
        ///     A range of allowed input values.
        /// </summary>
        public IRange<EngineeringNumber>? RangeSource
        {
            get => (IRange<EngineeringNumber>)GetValue(RangeSourceProperty);
            set => SetValue(RangeSourceProperty, value);
        }

        /// <summary>
        ///     Whether the calculator should display a slider to assist with setting the value.
        /// </summary>
        public bool HasSlider
        {
            get => (bool)GetValue(HasSliderProperty);
            set => SetValue(HasSliderProperty, value);
        }

        public bool ForcePosNeg
        {
            get => (bool)GetValue(ForcePosNegProperty);
            set => SetValue(ForcePosNegProperty, value);
        }

        /// <summary>
        ///     Command that passes through to the up/down controls.
        /// </summary>
        public ICommand? UpCommand
        {
            get => (ICommand?)GetValue(UpCommandProperty);
            set => SetValue(UpCommandProperty, value);
        }

        /// <summary>
        ///     Command that passes through to the up/down controls.
        /// </summary>
        public ICommand? DownCommand
        {
            get => (ICommand?)GetValue(DownCommandProperty);
            set => SetValue(DownCommandProperty, value);
        }

        public int SignificantFiguresSlider
        {
            get => (int)GetValue(SignificantFiguresSliderProperty);
            set => SetValue(SignificantFiguresSliderProperty, value);
        }

        public int DecimalPlacesCalculator
        {
            get => (int)GetValue(DecimalPlacesCalculatorProperty);
            set => SetValue(DecimalPlacesCalculatorProperty, value);
        }

        /// <summary>
        /// Shared change callback for ValueSource and RangeSource. Once _isLoaded is true,
        /// SetupIfLoaded returns at once, so rebinding these after a successful setup does not
        /// rebuild anything.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not CalculatorTextBox calculator)
            {
                return;
            }

            calculator.SetupIfLoaded();
        }

        private static void OnDecimalPlacesCalculatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not CalculatorTextBox calculator)
            {
                return;
            }

            calculator.OnDecimalPlacesCalculatorChanged((int)e.NewValue);
        }

        /// <summary>
        /// Stores the count that the decimal-places format lambda reads.
        /// </summary>
        private void OnDecimalPlacesCalculatorChanged(int value) => _digitCountDecimalPlaces = value;

        public int SignificantFiguresTextBox
        {
            get => (int)GetValue(SignificantFiguresTextBoxProperty);
            set => SetValue(SignificantFiguresTextBoxProperty, value);
        }

        private static void OnSignificantFiguresTextBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not CalculatorTextBox calculator)
            {
                return;
            }

            calculator.OnSignificantFiguresTextBoxChanged((int)e.NewValue);
        }

        /// <summary>
        /// Stores the count that the significant-figures format lambda reads.
        /// </summary>
        private void OnSignificantFiguresTextBoxChanged(int value) => _digitCountSignificantFigures = value;

        /// <summary>
        ///     If the value of the calculator value should be updated when an user closes the calculator (escape).
        /// </summary>
        public bool RoundOnClose
        {
            get => (bool)GetValue(RoundOnCloseProperty);
            set => SetValue(RoundOnCloseProperty, value);
        }

        /// <summary>
        ///     Indicates whether the calculator uses thousand separators.
        /// </summary>
        public bool UseThousandSeparator
        {
            get => (bool)GetValue(UseThousandSeparatorProperty);
            set => SetValue(UseThousandSeparatorProperty, value);
        }

        public Thickness TextPadding
        {
            get => (Thickness)GetValue(TextPaddingProperty);
            set => SetValue(TextPaddingProperty, value);
        }

        public CalculatorCommitModel CommitModel
        {
            get => (CalculatorCommitModel)GetValue(CommitModelProperty);
            set => SetValue(CommitModelProperty, value);
        }

        /// <summary>
        /// Prefix to place the displayed value (used for percentages).
        /// </summary>
        public string? Prefix
        {
            // A plain CLR property rather than a dependency property. It is read once during setup
            // as the display converter parameter, so it must be set before setup runs.
            get  => _prefix;
            set => _prefix = value;
        }

        /// <summary>
        /// Public entry for opening the keypad. It returns false if a popup is already open or the
        /// service did not return a PopupWindow.
        /// </summary>
        public bool OpenPopup() => Calculator();

        /// <summary>
        ///     Open calculator if not already open.
        /// </summary>
        private bool Calculator()
        {
            // Returning false here also leaves the mouse click unhandled, so a click on an open
            // control passes on.
            if (_calculator != null)
            {
                return false;
            }

            // No title bar and no pop-out. The popup's middle-left edge is anchored to this
            // control's middle-right edge.
            var parameter = new PopupPropertySettings
                            {
                                HasTitleBar = false,
                                CanPopOut = false,
                                Positions = new System.Collections.Generic.List<IPopupPosition>
                                            {
                                                new PopupPosition(new PopupParent(this), 0)
                                                {
                                                    ParentRelation = PopupRelation.MiddleRight,
                                                    ChildRelation = PopupRelation.MiddleLeft
                                                }
                                            }
                            };

            // The keypad grid from XAML becomes the popup content. Any result other than a
            // PopupWindow leaves _calculator null, and nothing is wired.
            _calculator = _popupService.ShowPopupWindow(CalculatorGrid, parameter) as PopupWindow;

            if (_calculator == null)
            {
                return false;
            }

            // Sharing the DataContext lets bindings inside the moved grid resolve against the same
            // view model.
            _calculator.DataContext = DataContext;
            // These handlers are attached on every open and removed in OnDeactivated, so each open
            // must be paired with a deactivation.
            _calculator.Deactivated += OnDeactivated;
            _calculator.KeyDown += OnKeyDown;
            _calculator.KeyUp += OnKeyUp;
            _calculator.MouseWheel += OnMouseWheel;

            // Starts each editing session from a reset reactor.
            _calculatorInputReactor?.Reset(true);

            // Shows any validation errors that already exist as soon as the popup appears.
            UpdateErrorState();
            return true;
        }

        /// <summary>
        ///     DataContext changed event handler.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">DependencyPropertyChangedEventArgs.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Cleanup runs first so subscriptions tied to the old view model end and _isLoaded
            // becomes false; without that, setup would skip the new view model.
            lock (_gate)
            {
                CleanupIfLoaded();
                _assignedViewModel = e.NewValue as ViewModelBase;
                SetupIfLoaded();
            }
        }

        /// <summary>
        /// Loaded may arrive before or after the bindings resolve. SetupIfLoaded handles either
        /// order by returning early.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e) => SetupIfLoaded();

        /// <summary>
        /// Clears all subscriptions so the next Loaded sets up afresh.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e) => CleanupIfLoaded();

        /// <summary>
        /// Typing state is discarded when the slider changes the number, so keypad input starts
        /// over from the new value.
        /// </summary>
        private void OnRangeSliderNumberChanged() => _calculatorInputReactor?.Reset(false);

        private void CleanupIfLoaded()
        {
            lock (_gate)
            {
                // Rx's Clear disposes and removes every item but keeps the container usable. This
                // disposes the reactor, runs RemoveEvents and ends the subscriptions.
                _compositeDisposable.Clear();

                _isLoaded = false;
            }
        }

        /// <summary>
        /// Runs its body only when a live view model is assigned, no setup has completed yet, and
        /// both ValueSource and RangeSource bindings have resolved. Any early return leaves
        /// _isLoaded false, so the next Loaded, DataContext or property-change callback tries
        /// again.
        /// </summary>
        private void SetupIfLoaded()
        {
            lock (_gate)
            {
                if (_assignedViewModel == null)
                {
                    return;
                }

                if (_assignedViewModel.IsDisposed || _isLoaded)
                {
                    return;
                }

                var expression = BindingOperations.GetBindingExpression(this, ValueSourceProperty);
                var rangeExpression = BindingOperations.GetBindingExpression(this, RangeSourceProperty);

                // Both bindings are needed because the reactor takes the value and range property
                // names together.
                if (expression?.ResolvedSource == null || rangeExpression?.ResolvedSource == null)
                {
                    return;
                }

                // For a binding whose path is "Voltage", this yields "Voltage". The name is then
                // used as a path directly on _assignedViewModel in the new bindings and in
                // reflection.
                _boxIdentifier = expression.ResolvedSourcePropertyName;
                _buttonIdentifier = rangeExpression.ResolvedSourcePropertyName;
                // Called after both identifiers are set because the reactor's constructor receives
                // them.
                UpdateCalculatorInput();

                // HasSlider is read only here. Changing it after setup has no effect until a later
                // setup.
                if (HasSlider)
                {
                    RangeSlider.DataContext = _assignedViewModel;
                    RangeSlider.Focusable = false;

                    // A two-way binding on the same property with the original converter, so
                    // dragging the slider writes straight to the view model. Data-error validation
                    // is turned off on it.
                    var numberBinding = new Binding
                                        {
                                            Source = _assignedViewModel,
                                            Mode = BindingMode.TwoWay,
                                            Path = new PropertyPath(_boxIdentifier),
                                            Converter = expression.ParentBinding.Converter,
                                            ConverterParameter = expression.ParentBinding.ConverterParameter,
                                            ValidatesOnDataErrors = false,
                                            ValidatesOnNotifyDataErrors = false
                                        };

                    // Clearing first makes a repeated setup replace the slider binding rather than
                    // layer on top of it.
                    BindingOperations.ClearBinding(RangeSlider, EngineeringSlider.NumberProperty);
                    BindingOperations.SetBinding(RangeSlider, EngineeringSlider.NumberProperty, numberBinding);

                    // The range flows one way only, from the view model to the slider.
                    var rangeBinding = new Binding
                                       {
                                           Source = _assignedViewModel,
                                           Mode = BindingMode.OneWay,
                                           Path = new PropertyPath(_buttonIdentifier),
                                           Converter = rangeExpression.ParentBinding.Converter,
                                           ConverterParameter = rangeExpression.ParentBinding.ConverterParameter,
                                           ValidatesOnDataErrors = false,
                                           ValidatesOnNotifyDataErrors = false
                                       };

                    BindingOperations.ClearBinding(RangeSlider, EngineeringSlider.RangeProperty);
                    BindingOperations.SetBinding(RangeSlider, EngineeringSlider.RangeProperty, rangeBinding);
                }
                else
                {
                    // Hidden, unlike Collapsed, keeps the slider's layout space.
                    RangeSlider.Visibility = Visibility.Hidden;
                }

                // bind display
                var singleBinding = new Binding
                                    {
                                        Source = _assignedViewModel,
                                        Mode = BindingMode.OneWay,
                                        Path = new PropertyPath(_boxIdentifier),
                                        Converter = expression.ParentBinding.Converter,
                                        ConverterParameter = expression.ParentBinding.ConverterParameter,
                                        ValidatesOnDataErrors = false,
                                        ValidatesOnNotifyDataErrors = false
                                    };

                // A MultiBinding with one child so that UnitAwareNumberFormatConverter, a
                // multi-value converter, gets both formats, a check for whether the popup is open
                // and Prefix as its parameter. The check is false when no popup exists.
                var multiBinding = new MultiBinding
                                   {
                                       Bindings =
                                       {
                                           singleBinding
                                       },
                                       Mode = BindingMode.OneWay,
                                       Converter = new UnitAwareNumberFormatConverter(_numberFormatSignificantFigures, _numberFormatSiDecimalPlaces, () => _calculator?.IsClosed == false),
                                       ConverterParameter = Prefix
                                   };

                // Cleared first so a repeated setup does not stack a second binding.
                BindingOperations.ClearBinding(DisplayBox, TextBlock.TextProperty);
                BindingOperations.SetBinding(DisplayBox, TextBlock.TextProperty, multiBinding);

                // Refreshes the display when the view model reports a change of the edited
                // property or when the localizer's culture changes. The culture's name only serves
                // as a trigger, because the handler ignores its argument. Work is moved to the
                // main scheduler before touching the UI.
                _compositeDisposable.Add(_assignedViewModel.WhenPropertyChanged
                                                           .Where(s => s.Equals(_boxIdentifier))
                                                           .Merge(_localizer.CultureChanged.Select(x => x.Name))
                                                           .ObserveOn(_synchronizer.MainScheduler)
                                                           .Subscribe(UpdateTextPropertyExpression));

                // Set while still inside the lock, so a concurrent callback waiting on _gate sees
                // the completed state and returns.
                _isLoaded = true;

                _propertyInfo = _assignedViewModel.GetType().GetProperty(_buttonIdentifier);

                // The view model's error notifications are filtered to the edited property in
                // OnErrorsChanged.
                _compositeDisposable.Add(_assignedViewModel.WhenErrorsChanged.Subscribe(OnErrorsChanged));
            }
        }

        /// <summary>
        /// Updates the <see cref="_calculatorInputReactor"/>.
        /// </summary>
        private void UpdateCalculatorInput()
        {
            var type = typeof(CalculatorInputReactor<>);
            // The null-forgiving operator relies on the only caller, SetupIfLoaded, having already
            // checked _assignedViewModel.
            var arguments = new[] { _assignedViewModel!.GetType() };
            var specializedType = type.MakeGenericType(arguments);

            _calculatorInputReactor = Activator.CreateInstance(specializedType, _assignedViewModel, _boxIdentifier, _buttonIdentifier, _numberFormatSiDecimalPlaces.PrecisionDefinitionFunc, CommitModel) as IReactor;

            // Activator throws when no matching constructor exists. The null check only covers a
            // created object that does not implement IReactor.
            if (_calculatorInputReactor == null)
            {
                return;
            }

            // Each setup builds a new reactor and attaches the display updates to it.
            _calculatorInputReactor.ValueChanged += UpdateValue;
            _calculatorInputReactor.UnitChanged += UpdateUnit;
            // The reactor and its event detachment both go into the composite, so cleanup disposes
            // the reactor and unhooks UpdateValue and UpdateUnit together.
            _compositeDisposable.Add(_calculatorInputReactor);
            _compositeDisposable.Add(System.Reactive.Disposables.Disposable.Create(RemoveEvents));
        }

        /// <summary>
        /// Mouse left button down event handler.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">MouseButtonEventArgs.</param>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the click handled only when a new popup actually opened.
            e.Handled = Calculator();
        }

        /// <summary>
        ///     Called when the Popup is closed.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">EventArgs e.</param>
        private void OnDeactivated(object? sender, EventArgs e)
        {
            if (_calculator == null)
            {
                return;
            }

            // Only the Close commit model commits here, before the popup is taken down. Other
            // models leave committing to the reactor.
            if (CommitModel == CalculatorCommitModel.Close)
            {
                _calculatorInputReactor?.CommitValue();
            }

            // Detaches the handlers attached in Calculator, so a popup that is kept alive no
            // longer feeds input.
            _calculator.Deactivated -= OnDeactivated;
            _calculator.KeyDown -= OnKeyDown;
            _calculator.KeyUp -= OnKeyUp;
            _calculator.MouseWheel -= OnMouseWheel;

            // Skips PopDown when the popup has already closed itself, for example by Enter or
            // Escape.
            if (!_calculator.IsClosed)
            {
                _popupService.PopDown(_calculator);
            }

            // Reads the edited property by reflection using _boxIdentifier. A missing property or
            // a value that is not an EngineeringNumber leaves newValue null, and nothing is
            // written.
            var currentValue = _assignedViewModel?.GetType().GetProperty(_boxIdentifier)?.GetValue(_assignedViewModel) as EngineeringNumber;

            EngineeringNumber? newValue = null;

            if (currentValue != null)
            {
                if (RoundOnClose)
                {
                    // Rounds with the decimal-places format in unit-button mode and with the
                    // significant-figures format otherwise. In both cases the current unit is
                    // kept.
                    var roundedValue = _useUnitButtons
                                           ? _numberFormatSiDecimalPlaces.GetFormattedValue(currentValue)
                                           : _numberFormatSignificantFigures.GetFormattedValue(currentValue);
                    newValue = new EngineeringNumber(roundedValue, currentValue.Unit);
                }
                else
                {
                    newValue = currentValue;
                }

                // Writes back even when RoundOnClose is false, in which case the same instance is
                // assigned again.
                _assignedViewModel?.GetType().GetProperty(_boxIdentifier)?.SetValue(_assignedViewModel, newValue);
            }

            // Cleared last so the next click or OpenPopup call opens a fresh popup.
            _calculator = null;
        }

        /// <summary>
        ///     Update value when value in the calculator is changed.
        /// </summary>
        /// <param name="value">String value in the calculator.</param>
        private void UpdateValue(string value) => DisplayValue.Text = value;

        /// <summary>
        /// Handler for the reactor's UnitChanged event.
        /// </summary>
        private void UpdateUnit(string unit) => DisplayUnit.Text = unit;

        /// <summary>
        ///     Key down event on the popup.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">KeyPressed arguments.</param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Back:
                    PerformButtonClick(ButtonBackspace);

                    break;
                case Key.Enter:
                case Key.Escape:
                    _calculator?.Close();

                    break;
                case Key.NumPad0:
                case Key.D0:
                    PerformButtonClick(Button0);

                    break;
                case Key.NumPad1:
                case Key.D1:
                    PerformButtonClick(Button1);

                    break;
                case Key.NumPad2:
                case Key.D2:
                    PerformButtonClick(Button2);

                    break;
                case Key.NumPad3:
                case Key.D3:
                    PerformButtonClick(Button3);

                    break;
                case Key.NumPad4:
                case Key.D4:
                    PerformButtonClick(Button4);

                    break;
                case Key.NumPad5:
                case Key.D5:
                    PerformButtonClick(Button5);

                    break;
                case Key.NumPad6:
                case Key.D6:
                    PerformButtonClick(Button6);

                    break;
                case Key.NumPad7:
                case Key.D7:
                    PerformButtonClick(Button7);

                    break;
                case Key.NumPad8:
                case Key.D8:
                    PerformButtonClick(Button8);

                    break;
                case Key.NumPad9:
                case Key.D9:
                    PerformButtonClick(Button9);

                    break;
                // Key.A to Key.Z are contiguous in the enum, so the offset gives the letter. For
                // example, Key.C is offset 2 and yields 'C' with Shift held or 'c' without.
                // Letters go straight to the reactor's input with no button.
                case >= Key.A and <= Key.Z:
                    var firstLetter = _leftShiftPressed || _rightShiftPressed ? 'A' : 'a';
                    var letter = (char)(firstLetter + (e.Key - Key.A));
                    _calculatorInputReactor?.Input.OnNext(letter.ToString());

                    break;
                case Key.Decimal:
                case Key.OemComma:
                case Key.OemPeriod:
                    // The decimal key is ignored in unit-button mode.
                    if (_useUnitButtons is false)
                        PerformButtonClick(ButtonDot);

                    break;
                case Key.Up:
                    // Passes the current modifier keys to the command.
                    UpCommand?.Execute(InputModifiers.CurrentModifiers());

                    break;
                case Key.Down:
                    DownCommand?.Execute(InputModifiers.CurrentModifiers());

                    break;
                case Key.Subtract:
                case Key.OemMinus:
                    // Minus toggles the sign through ButtonNeg, which sends "S".
                    if (_signEnabled)
                        PerformButtonClick(ButtonNeg);

                    break;
                case Key.Add:
                case Key.OemPlus:
                    // Plus only toggles when the text starts with the culture's negative sign. For
                    // example, "-2.5" becomes positive, while "2.5" stays as it is, so plus never
                    // makes a value negative.
                    if (_calculatorInputReactor?.Value is { } value
                        && value.StartsWith(NumberFormatInfo.CurrentInfo.NegativeSign)
                        && _signEnabled)
                        PerformButtonClick(ButtonNeg);

                    break;
                case Key.LeftShift:
                    _leftShiftPressed = true;
                    break;
                case Key.RightShift:
                    _rightShiftPressed = true;
                    break;
            }
        }

        /// <summary>
        ///     Key up callback.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Key event arguments.</param>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.LeftShift:
                    _leftShiftPressed = false;
                    break;
                case Key.RightShift:
                    _rightShiftPressed = false;
                    break;
            }
        }

        /// <summary>
        ///     Mouse wheel event handler.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Mouse wheel arguments.</param>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var deltaDirection = e.Delta;

            switch (deltaDirection)
            {
                case < 0:
                    DownCommand?.Execute(InputModifiers.CurrentModifiers());
                    break;
                case > 0:
                    UpCommand?.Execute(InputModifiers.CurrentModifiers());
                    break;
            }

            e.Handled = true;
        }

        /// <summary>
        ///     Calculator button click event handler.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Events arguments.</param>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender is not Button button || !button.Name.StartsWith(@"Button"))
            {
                return;
            }

            // The pattern needs a digit right after "Button", so "ButtonM2" does not match and
            // falls through to the later branches.
            var regex = new Regex(@"Button(\d+)");
            var matches = regex.Matches(button.Name);

            if (matches.Count >= 1)
            {
                foreach (var match in matches)
                {
                    if (match?.ToString() is { } number)
                    {
                        // Stripping "Button" from the match "Button7" leaves "7". Only the first
                        // match is sent.
                        _calculatorInputReactor?.Input.OnNext(number.Replace(@"Button", ""));

                        return;
                    }
                }
            }
            else if (button.Name == @"ButtonDot")
            {
                _calculatorInputReactor?.Input.OnNext(_decimalSeparator);
            }
            else if (button.Name == @"ButtonBackspace")
            {
                _calculatorInputReactor?.Input.OnNext(@"Back");
            }
            else if (button.Name == @"ButtonNeg")
            {
                _calculatorInputReactor?.Input.OnNext(@"S");
            }
            else if (button.Name.StartsWith("ButtonM"))
            {
                // The part after "ButtonM" must be an integer, or int.Parse throws.
                var value = int.Parse(button.Name.Replace("ButtonM", ""));

                // With fewer than three magnitudes the index shifts down by one, so "ButtonM2"
                // sends "Scale1". When there is no reactor, the comparison is false.
                if (_calculatorInputReactor?.Magnitudes.Count < 3)
                {
                    value -= 1;
                }

                _calculatorInputReactor?.Input.OnNext(@"Scale" + value);
            }
        }

        /// <summary>
        ///     Method to raise up a click on a button.
        /// </summary>
        /// <param name="button">Button to raise the click.</param>
        private void PerformButtonClick(Button button)
        {
            var method = typeof(Button).GetMethod(@"set_IsPressed", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            method?.Invoke(button, new object[] { true });
            button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            _synchronizer.MainScheduler.Schedule(true, TimeSpan.FromMilliseconds(70), (_, _) => { method?.Invoke(button, new object[] { false }); return null; });
        }

        /// <summary>
        ///     Checks the error state of a particular property, and displays it if necessary.
        /// </summary>
        private void UpdateErrorState()
        {
            if  (_boxIdentifier == null || _assignedViewModel == null)
            {
                return;
            }

            // The errors are read on the calling thread, while the border is changed on the main
            // thread.
            var errors = _assignedViewModel.GetErrors(_boxIdentifier);
            _synchronizer.InvokeOnMainThread(() =>
            {
                if (errors != null)
                {
                    // Every error must be a ValidationResult, or the cast throws when the list is
                    // built.
                    var results = errors.Cast<ValidationResult>().ToList();
                    if (results.Count == 0)
                    {
                        DisplayBorder.ClearValue(TagProperty);
                        DisplayBorder.ClearValue(Border.BorderThicknessProperty);
                        DisplayBorder.ClearValue(ToolTipProperty);
                        return;
                    }

                    DisplayBorder.SetValue(TagProperty, @"ValidationError");
                    DisplayBorder.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
                    DisplayBorder.SetValue(ToolTipProperty, string.Join(Environment.NewLine, results.Select(x => x.ErrorContent)));
                }
            });
        }

        /// <summary>
        /// The string argument is ignored; it only signals that a refresh is due. Forcing
        /// UpdateTarget reruns the display converter even when the value is unchanged, as after a
        /// culture change. Detached bindings, such as one cleared by a later setup, are skipped.
        /// </summary>
        private void UpdateTextPropertyExpression(string _)
        {
            var bindingExpression = BindingOperations.GetBindingExpressionBase(DisplayBox, TextBlock.TextProperty);
            if (bindingExpression != null && bindingExpression.Status != BindingStatus.Detached)
            {
                bindingExpression.UpdateTarget();
            }

            UpdateErrorState();
        }

        /// <summary>
        ///     Called when an error occurs.
        /// </summary>
        /// <param name="propertyName">The name of the property that gave the error.</param>
        private void OnErrorsChanged(string propertyName)
        {
            // _boxIdentifier is always set before this subscription is made during setup.
            if (_boxIdentifier!.Equals(propertyName))
            {
                UpdateErrorState();
            }
        }

        /// <summary>
        /// Runs when the composite is cleared and detaches from whatever reactor the field holds at
        /// that moment.
        /// </summary>
        private void RemoveEvents()
        {
            _calculatorInputReactor!.ValueChanged -= UpdateValue;
            _calculatorInputReactor!.UnitChanged -= UpdateUnit;
        }
    }
}
