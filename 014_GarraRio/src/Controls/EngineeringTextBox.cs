using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Converters;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using GarraRio.Wpf.Helpers;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// Text box whose binding on TextBoxValue serves only as a template. The source property, mode
    /// and converter are copied into a Text binding with an engineering-number converter and
    /// validation. The source is written only on Enter or after a pause in typing.
    /// </summary>
    internal sealed class EngineeringTextBox : TextBox
    {
#region Static Fields

        /// <summary>
        /// The synchronizer for observables.
        /// </summary>
        private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();

        /// <summary>
        /// The localizer for this control.
        /// </summary>
        private readonly static Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>();

#endregion

#region Fields

        /// <summary>
        /// The underlying dependency property backing the <see cref="SignificantFigures"/> property.
        /// </summary>
        public static readonly DependencyProperty SignificantFiguresProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringTextBox>(c => c.SignificantFigures), typeof(int), typeof(EngineeringTextBox), new PropertyMetadata(3));

        /// <summary>
        /// The underlying dependency property backing the <see cref="TextBoxValue"/> property.
        /// </summary>
        public static readonly DependencyProperty TextBoxValueProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<EngineeringTextBox>(c => c.TextBoxValue), typeof(EngineeringNumber), typeof(EngineeringTextBox));

        /// <summary>
        /// The composite observable for this object.
        /// </summary>
        private readonly CompositeDisposable observables = new CompositeDisposable();

        /// <summary>
        /// The observable that ticks to check whether a delayed source update is due.
        /// </summary>
        private readonly IObservable<long> delayInterval = Observable.Interval(TimeSpan.FromMilliseconds(500)).ObserveOn(Synchronizer.MainScheduler);

        /// <summary>
        /// The time at which an update to the source for <see cref="TextBoxValueProperty"/> is allowed.
        /// </summary>
        private DateTime allowSourceUpdateAt = DateTime.Now;

        /// <summary>
        /// A value indicating whether typed text is waiting to be written to the source.
        /// </summary>
        private bool skipBindingUpdate;

        /// <summary>
        /// The view model this control was last bound to.
        /// </summary>
        private ViewModelBase viewModel;

        /// <summary>
        /// The freezable proxy used to bind <see cref="FreezableProxy.Data0Property"/>.
        /// </summary>
        private readonly FreezableProxy freezableProxy = new FreezableProxy();
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EngineeringTextBox"/> class.
        /// </summary>
        public EngineeringTextBox()
        {
            // Loaded re-runs the setup after Unloaded has disposed the subscriptions, so a control
            // taken out of the tree and put back keeps working.
            DataContextChanged += OnDataContextChanged;
            Loaded += HandleLoaded;
            Unloaded += HandleUnload;
        }

        /// <summary>
        /// Gets or sets the property for the number of significant figures 
        /// shown in the text box.
        /// </summary>
        public int SignificantFigures
        {
            get { return (int)GetValue(SignificantFiguresProperty); }
            set { SetValue(SignificantFiguresProperty, value); }
        }

#region Public Methods

        /// <summary>
        /// Called when [data context changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Old subscriptions are dropped only when one view model replaces another. A context
            // of null or of another type leaves them until Unloaded, and HandleLoaded then returns
            // early because viewModel is null.
            var newValue = e.NewValue as ViewModelBase;
            if (viewModel != null && newValue != null)
            {
                observables.Clear();
            }

            viewModel = newValue;
            // Rebinding runs at once rather than waiting for the next Loaded event.
            HandleLoaded(sender, null);
        }

        /// <summary>
        /// Handles the viewmodel loaded event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            if (viewModel == null || viewModel.IsDisposed)
            {
                return;
            }

            // Without a resolved source the property name to copy is unknown, so nothing is
            // rebound.
            var textBoxBinding = GetBindingExpression(TextBoxValueProperty);
            if (textBoxBinding == null || textBoxBinding.ResolvedSource == null)
            {
                return;
            }

            // The proxy carries the raw source value so the validation rule can see it through the
            // caller's own converter.
            var sourceBinding = new Binding
            {
                Source = viewModel,
                Mode = textBoxBinding.ParentBinding.Mode,
                Path = new PropertyPath(textBoxBinding.ResolvedSourcePropertyName)
            };

            BindingOperations.ClearBinding(freezableProxy, FreezableProxy.Data0Property);
            BindingOperations.SetBinding(freezableProxy, FreezableProxy.Data0Property, sourceBinding);

            // With an explicit trigger, typing never writes to the source by itself; only the
            // Enter key and the delay timer call UpdateSource. The converter reads
            // SignificantFigures through the delegate at each conversion, while ConverterParameter
            // keeps the value from bind time.
            var validatingBinding = new Binding
            {
                Source = viewModel,
                Converter = new EngineeringNumberStringConverter(() => SignificantFigures),
                ConverterParameter = SignificantFigures,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
                Path = new PropertyPath(textBoxBinding.ResolvedSourcePropertyName),
                Mode = textBoxBinding.ParentBinding.Mode
            };

            var validationRule = new EngineeringNumberValidationRule();

            // A fresh holder on each run, bound one way, gives the rule the current source value
            // after the caller's converter.
            var dataItem = new BindableValue();
            BindingOperations.ClearBinding(dataItem, BindableValue.ValueProperty);
            BindingOperations.SetBinding(dataItem, BindableValue.ValueProperty, new Binding
            {
                Source = freezableProxy,
                Mode = BindingMode.OneWay,
                Path = new PropertyPath(FreezableProxy.Data0Property.Name),
                Converter = textBoxBinding.ParentBinding.Converter,
                ConverterParameter = textBoxBinding.ParentBinding.ConverterParameter,
            });

            validationRule.BoundSource = dataItem;
            validatingBinding.ValidationRules.Add(validationRule);

            // Replaces any Text binding from markup or from an earlier run.
            BindingOperations.ClearBinding(this, TextProperty);
            BindingOperations.SetBinding(this, TextProperty, validatingBinding);
            var bindingExpression = BindingOperations.GetBindingExpression(this, TextProperty);
            if (bindingExpression == null || bindingExpression.ResolvedSource == null)
            {
                return;
            }

            // Refresh the text when the bound property or the culture changes.
            observables.Add(Observable.Where(viewModel.WhenPropertyChanged, s => s.Equals(bindingExpression.ResolvedSourcePropertyName))
                                      .Merge(Localizer.CultureChanged.Select(culture => culture.Name))
                                      .ObserveOn(Synchronizer.MainScheduler)
                                      .Subscribe(s => { if (bindingExpression.Target != null) bindingExpression.UpdateTarget(); }));

            // One-way bindings never write back, so the key and timer hooks are not needed.
            if (textBoxBinding.ParentBinding.Mode == BindingMode.OneWay)
            {
                return;
            }

            // Add hooks to update the source after a pause in typing or on key presses.
            observables.Add(delayInterval.Subscribe(_ => UpdateSourceIfDelayElapsed(bindingExpression)));
            // Enter writes now. Escape reloads the text from the source, discarding what was
            // typed. Any other key marks text as pending and pushes the write to two seconds after
            // this key. After a failed write the text is reloaded from the source.
            observables.Add(Observable.FromEventPattern<KeyEventHandler, KeyEventArgs>(h => h.Invoke, k => KeyUp += k, k => KeyUp -= k)
                                      .Subscribe(ke =>
                                     {
                                         switch (ke.EventArgs.Key)
                                         {
                                             case Key.Enter:
                                                 skipBindingUpdate = false;
                                                 bindingExpression.UpdateSource();
                                                 if (bindingExpression.HasValidationError)
                                                 {
                                                     bindingExpression.UpdateTarget();
                                                 }
                                                 break;
                                             case Key.Escape:
                                                 skipBindingUpdate = false;
                                                 bindingExpression.UpdateTarget();
                                                 break;
                                             default:
                                                 skipBindingUpdate = true;
                                                 allowSourceUpdateAt = DateTime.Now.AddSeconds(2);
                                                 break;
                                         }
                                     }));
        }

        /// <summary>
        /// Runs on each 500 ms tick on the main scheduler, and each setup subscribes its own timer.
        /// The write happens only when text is pending and two seconds have passed since the last
        /// key, so the effective pause is between 2 and 2.5 seconds.
        /// </summary>
        private void UpdateSourceIfDelayElapsed(BindingExpression bindingExpression)
        {
            if (!skipBindingUpdate || allowSourceUpdateAt > DateTime.Now)
            {
                return;
            }

            // Cleared before writing so the next tick does not write the same text again.
            skipBindingUpdate = false;
            bindingExpression.UpdateSource();
            if (bindingExpression.HasValidationError)
            {
                bindingExpression.UpdateTarget();
            }
        }

        /// <summary>
        /// Handles the unload.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void HandleUnload(object sender, RoutedEventArgs e)
        {
            // Clear disposes the subscriptions, including the timer, and leaves the collection
            // usable for the next Loaded.
            if (observables.Count > 0)
            {
                observables.Clear();
            }
        }

#endregion

        /// <summary>
        /// Gets or sets the text box value of type <see cref="EngineeringNumber"/>.
        /// </summary>
        public EngineeringNumber TextBoxValue
        {
            get { return (EngineeringNumber)GetValue(TextBoxValueProperty); }
            set { SetValue(TextBoxValueProperty, value); }
        }
    }
}
