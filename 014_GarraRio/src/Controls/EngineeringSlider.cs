/*
 * A WPF slider that mirrors an EngineeringNumber. While the control is visible, the thumb follows
 * Number. When the user moves the thumb, the new position becomes a new Number with the current
 * unit and is announced through NumberChanged. The bound Range sets Minimum, Maximum, both step
 * sizes and the formatted bound texts through UpdateProperties. That runs when Range is set and,
 * once the control has loaded with a live view model, whenever the view model reports the Range
 * source property changed or the culture changes. Unloading or losing the data context drops that
 * subscription, and the mouse wheel either runs the up and down commands or steps by LargeChange.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Converters;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Controls
{
	internal sealed class EngineeringSlider : Slider
	{
        #region Fields

        public static readonly DependencyProperty SignificantFiguresProperty;

        public static readonly DependencyProperty UseThousandSeparatorProperty;

        public static readonly DependencyProperty UpCommandProperty;

        public static readonly DependencyProperty DownCommandProperty;

        public static readonly DependencyProperty NumberProperty;

        public static readonly DependencyProperty RangeProperty;

        public static readonly DependencyProperty MaxTextProperty;

        public static readonly DependencyProperty MidTextProperty;

        public static readonly DependencyProperty MinTextProperty;

        /// <summary>
        /// Both services are resolved once for all instances in the static constructor: localizer
        /// supplies culture changes, and sync supplies the main scheduler and main-thread
        /// invocation.
        /// </summary>
        private static readonly Localizer localizer;

        private static readonly ISynchronizer sync;

        /// <summary>
        /// Starts true, so Number changes are not pushed into Value and OnValueChanged ignores
        /// thumb moves until the control first reports itself visible.
        /// </summary>
        private bool isHidden = true;

        /// <summary>
        /// Holds the Range refresh subscription made in OnLoaded; it is cleared on unload or when
        /// the data context stops being a live view model.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        private ViewModelBase currentViewModel;

        /// <summary>
        /// Stops a repeated Loaded event from adding a second subscription; it is reset every time
        /// subscriptions are cleared.
        /// </summary>
        private bool isSubscribed;

        /// <summary>
        /// Set while UpdateProperties changes Minimum and Maximum, which can move Value, so
        /// OnValueChanged does not treat those moves as user input.
        /// </summary>
        private bool isUpdatingSlider;

        #endregion

        #region Constructors

        /// <summary>
        /// Resolves the shared services under one key and registers every property, taking each
        /// registered name from a property expression instead of a string literal.
        /// </summary>
        static EngineeringSlider()
        {
            localizer = VelbebexIoC.Default.Resolve<Localizer>(StringTable.GetString(40781));
            sync = VelbebexIoC.Default.Resolve<ISynchronizer>(StringTable.GetString(40781));

            SignificantFiguresProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(x => x.SignificantFigures),
                typeof(int),
                typeof(EngineeringSlider),
                new PropertyMetadata(ValueTable.GetInt(5)));

            UseThousandSeparatorProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<CalculatorTextBox>(x => x.UseThousandSeparator),
                typeof(bool),
                typeof(EngineeringSlider),
                new PropertyMetadata(false));

            UpCommandProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(x => x.UpCommand),
                typeof(ICommand),
                typeof(EngineeringSlider),
                new PropertyMetadata());

            DownCommandProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<UpDownGroup>(x => x.DownCommand),
                typeof(ICommand),
                typeof(EngineeringSlider),
                new PropertyMetadata());

            // The change callback copies only finite values into Value; NaN or infinity leaves the
            // thumb where it is.
            NumberProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(x => x.Number),
                typeof(EngineeringNumber),
                typeof(EngineeringSlider),
                new PropertyMetadata(OnNumberChanged));

            // The change callback recomputes bounds and steps as soon as a new Range is assigned,
            // without waiting for the Loaded subscription.
            RangeProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(x => x.Range),
                typeof(IRange<EngineeringNumber>),
                typeof(EngineeringSlider),
                new PropertyMetadata(OnRangeChanged));

            MaxTextProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(x => x.MaxText),
                typeof(string),
                typeof(EngineeringSlider));

            MidTextProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(x => x.MidText),
                typeof(string),
                typeof(EngineeringSlider));

            MinTextProperty = DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringSlider>(x => x.MinText),
                typeof(string),
                typeof(EngineeringSlider));
        }

        /// <summary>
        /// Wires the lifetime events that keep the Range subscription and the visible state in step
        /// with the control.
        /// </summary>
        public EngineeringSlider()
		{
			DataContextChanged += OnDataContextChanged;
			IsVisibleChanged += OnIsVisibleChanged;
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

        #endregion

        #region Events

        /// <summary>
        /// Raised only from CommitSliderValue after a thumb move has been written to Number, not
        /// when Number is set from outside.
        /// </summary>
        public event Action NumberChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the number of significant figures to display.
        /// </summary>
        public int SignificantFigures
		{
			get { return (int)GetValue(SignificantFiguresProperty); }
			set { SetValue(SignificantFiguresProperty, value); }
		}

        /// <summary>
        /// Gets or sets a value indicating whether displayed values
        /// use the current thousands separator.
        /// </summary>
        public bool UseThousandSeparator
		{
			get { return (bool)GetValue(UseThousandSeparatorProperty); }
			set { SetValue(UseThousandSeparatorProperty, value); }
		}

        /// <summary>
        /// Gets the command executed when the up button is clicked.
        /// </summary>
        public ICommand UpCommand
		{
			get { return (ICommand)GetValue(UpCommandProperty); }
			set { SetValue(UpCommandProperty, value); }
		}

        /// <summary>
        /// Gets the command executed when the down button is clicked.
        /// </summary>
        public ICommand DownCommand
		{
			get { return (ICommand)GetValue(DownCommandProperty); }
			set { SetValue(DownCommandProperty, value); }
		}

        /// <summary>
        /// Called when a property changes
        /// </summary>
        private static void OnNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a visible slider follows Number; a value skipped while hidden is caught up by
            // OnIsVisibleChanged. Setting Value here re-enters OnValueChanged. IsSliderValueChange
            // then finds newValue equal to Number.Value and writes nothing back, unless the slider
            // clamped the value to Minimum or Maximum.
            if (d is EngineeringSlider slider &&
                slider.isHidden is false &&
                e.NewValue is EngineeringNumber number &&
                number != null && float.IsNaN(number.Value) is false && float.IsInfinity(number.Value) is false)
            {
                slider.Value = number.Value;
            }
		}

        /// <summary>
        /// Gets or sets a high-precision number.
        /// </summary>
        /// <value>
        /// The high-precision number.
        /// </value>
        public EngineeringNumber Number
		{
			get { return (EngineeringNumber)GetValue(NumberProperty); }
			set { SetValue(NumberProperty, value); }
		}		

        /// <summary>
        /// Called when a property changes
        /// </summary>
        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null or wrong-typed Range is ignored and leaves the previous bounds in place.
            if (d is not EngineeringSlider slider)
                return;

            if (e.NewValue is not IRange<EngineeringNumber> range)
                return;

            UpdateProperties(slider, range);
        }

        /// <summary>
        /// Gets or sets the range of displayable values
        /// </summary>
        /// <value>
        /// The range of displayable values
        /// </value>
        public IRange<EngineeringNumber> Range
		{
			get { return (IRange<EngineeringNumber>)GetValue(RangeProperty); }
			set { SetValue(RangeProperty, value); }
		}

        /// <summary>
        /// Gets or sets the text to represent the upper bound value.
        /// </summary>
        public string MaxText
		{
			get { return (string)GetValue(MaxTextProperty); }
			set { SetValue(MaxTextProperty, value); }
		}

        /// <summary>
        /// Gets or sets the text to represent the midpoint value.
        /// </summary>
        public string MidText
		{
			get { return (string)GetValue(MidTextProperty); }
			set { SetValue(MidTextProperty, value); }
		}

        /// <summary>
        /// Gets or sets the text to represent the lower bound value.
        /// </summary>
        public string MinText
		{
			get { return (string)GetValue(MinTextProperty); }
			set { SetValue(MinTextProperty, value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Handles DataContextChanged events.
		/// </summary>
		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Only a ViewModelBase is kept; any other data context becomes null here.
			currentViewModel = e.NewValue as ViewModelBase;

			// A missing or disposed view model drops the subscription, so a later OnLoaded with a
			// live view model can make a fresh one.
			if (currentViewModel is null || currentViewModel.IsDisposed)
			{
				isSubscribed = false;
				subscriptions.Clear();
			}
		}

        /// <summary>
        /// Handles IsVisibleChanged events.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // isHidden becomes true exactly when the new visibility is false.
            isHidden = e.NewValue is false;

            // Every visibility change resynchronises the thumb from Number, which covers updates
            // that OnNumberChanged skipped while hidden.
            if (GetValue(NumberProperty) is EngineeringNumber number &&
                float.IsNaN(number.Value) is false && float.IsInfinity(number.Value) is false)
            {
                Value = number.Value;
            }
        }

        /// <summary>
        /// Handles Loaded events.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (currentViewModel is not null && currentViewModel.IsDisposed is false &&
				isSubscribed is false)
			{
				// The Range binding reveals which view-model property feeds Range; its name
				// filters the view model's change notifications.
				BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this, RangeProperty);

                // With no resolved source yet, isSubscribed stays false, so a later Loaded tries
                // again.
                if (bindingExpression?.ResolvedSource is null)
                    return;

				// Culture changes are mapped to their names so both streams carry strings and can
				// be merged. Any item from either stream reruns UpdateProperties with the current
				// Range on the main scheduler, which also re-formats the bound texts for a new
				// culture.
				subscriptions.Add(currentViewModel.WhenPropertyChanged.Where(name => name.Equals(bindingExpression.ResolvedSourcePropertyName)).
					Merge(localizer.CultureChanged.Select(culture => culture.Name)).
					ObserveOn(sync.MainScheduler).
					Subscribe(_ => UpdateProperties(this, Range)));

				isSubscribed = true;
			}
		}

        /// <summary>
        /// Handles Unloaded events.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// Clearing disposes the subscription so an unloaded slider stops reacting; the next
			// Loaded subscribes again.
			isSubscribed = false;
			subscriptions.Clear();
		}

        /// <summary>
        /// Updates properties based on the Range
        /// </summary>
        private static void UpdateProperties(EngineeringSlider me, IRange<EngineeringNumber> range)
        {
            // Both bounds are required; if either is missing, nothing changes.
            if (me is null || range?.Max == null || range.Min == null)
                return;

            me.isUpdatingSlider = true;

            int significantFigures = me.SignificantFigures;
            bool useThousandSeparator = me.UseThousandSeparator;

            // Only finite bounds can serve as Minimum and Maximum of the track.
            if (!float.IsNaN(range.Max.Value) &&
                !float.IsNaN(range.Min.Value) &&
                !float.IsInfinity(range.Max.Value) &&
                !float.IsInfinity(range.Min.Value))
            {
                me.MaxText = range.Max.ToString(significantFigures, true, useThousandSeparator);
                me.Minimum = range.Min.Value;
                me.Maximum = range.Max.Value;
                me.MinText = range.Min.ToString(significantFigures, true, useThousandSeparator);
            }
            else
            {
                // With a NaN or infinite bound the texts are still formatted, but the track
                // collapses to 0..0 and the step sizes keep their previous values.
                me.MaxText = range.Max.ToString(significantFigures, true, useThousandSeparator);
                me.Minimum = 0;
                me.Maximum = 0;
                me.MinText = range.Min.ToString(significantFigures, true, useThousandSeparator);
                return;
            }

            // A SmallestAbsolute below 1 or absent falls back to a thousandth of the span measured
            // as |Max| + |Min|. Example: Min −5, Max 20 gives 25 / 1000 = 0.025.
            double smallestAbsolute =
                range.SmallestAbsolute is not null && range.SmallestAbsolute.Value >= 1 ?
                range.SmallestAbsolute.Value :
                Math.Abs(Math.Abs(me.Maximum) + Math.Abs(me.Minimum)) / 1000;

            me.TickPlacement = TickPlacement.None;

            // A tenth of the same span: with Min −5 and Max 20 this is 2.5.
            double largeChange = Math.Abs(Math.Abs(me.Maximum) + Math.Abs(me.Minimum)) / 10;

            if (significantFigures == 0)
            {
                // Without decimal places, step in whole numbers.
                largeChange = Math.Round(largeChange, 0);
                // Math.Round uses round-half-to-even, so 2.5 becomes 2 and 0.025 becomes 0. The
                // floor of 0.001 then keeps both steps above zero, giving SmallChange 0.001 and
                // LargeChange 2 in that example.
                smallestAbsolute = Math.Round(smallestAbsolute, 0);
                largeChange = Math.Max(largeChange, 0.001);
                smallestAbsolute = Math.Max(smallestAbsolute, 0.001);
            }

            // Ordering the two values keeps SmallChange no larger than LargeChange, even when
            // SmallestAbsolute exceeds a tenth of the span.
            me.SmallChange = Math.Min(smallestAbsolute, largeChange);
            me.LargeChange = Math.Max(smallestAbsolute, largeChange);

            me.IsSnapToTickEnabled = false;
            me.isUpdatingSlider = false;
        }

        /// <summary>
        /// Handles value selection changes.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
		{
            base.OnValueChanged(oldValue, newValue);

			// Moves are ignored without a Range, while hidden, or while UpdateProperties is
			// changing the bounds.
			if (Range is null || isHidden || isUpdatingSlider)
				return;

			if (IsSliderValueChange((float)newValue))
            {
                void commitSliderValue()
                {
                    // Keeps the unit of the current Number, falling back to the unit of the range
                    // maximum when Number is null.
                    EngineeringNumber updatedValue = new(
                        (float)newValue,
                        Number?.Unit ?? Range.Max.Unit);

                    // The write to Number and the NumberChanged event are handed to
                    // sync.InvokeOnMainThread rather than run inline.
                    sync.InvokeOnMainThread(() => CommitSliderValue(updatedValue));
                }

                commitSliderValue();
			}
		}

		/// <summary>
		/// Determines whether the value change was from a slider selection.
		/// </summary>
		private bool IsSliderValueChange(float newValue)
		{
			// A null Number always accepts the move. Otherwise, example with Number 5, SmallChange
			// 0.1 and Range 0..10: 5.05 is rejected, 5.5 is accepted, and 9.95 or 0.05 are
			// accepted because they lie within SmallChange of a bound.
			bool result = false;

            if (Number is null)
            {
                result = true;
            }
            else
            {
                if (Math.Abs(newValue - Number.Value) > SmallChange)
                    result = true;

                if (newValue > Range.Max.Value - (float)SmallChange)
                    result = true;

                if (newValue < Range.Min.Value + (float)SmallChange)
                    result = true;

                // Checked last so that a value equal to Number is rejected even near a bound,
                // which prevents Value set from Number being echoed back.
                if (Math.Abs(newValue - Number.Value) < float.Epsilon)
                    result = false;
            }

			return result;
		}

        /// <summary>
        /// Applies the slider value to the number and raises NumberChanged.
        /// </summary>
        private void CommitSliderValue(EngineeringNumber number)
        {
            // Setting Number re-enters OnNumberChanged, which copies the same value into Value and
            // therefore changes nothing further.
            Number = number;
            NumberChanged?.Invoke();
        }

        /// <summary>
        /// Preview a mouse wheel event.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs args)
		{
			// One wheel notch reports a delta of ±120, so one notch with LargeChange 2 gives a
			// step of +2 or −2; the sign of the delta sets the direction.
			double stepSize = args.Delta * LargeChange / 120;

			if (args.Delta > 0)
			{
				if (UpCommand is not null)
					UpCommand.Execute(InputModifiers.CurrentModifiers());
				else
					Value += stepSize;
			}
			else if (args.Delta < 0)
			{
				if (DownCommand is not null)
					DownCommand.Execute(InputModifiers.CurrentModifiers());
				else
					Value += stepSize;
			}

			// Marking the event handled keeps the wheel from also scrolling a parent or reaching
			// the base slider.
			args.Handled = true;
		}

		#endregion
	}
}
