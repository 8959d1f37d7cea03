/*
 * Code-behind for a control that lists measurement add view models and exposes three bindable
 * dependency properties: a basic flag, a group name resource id and the measurement collection.
 * Mouse wheel input over the list is marked handled and raised again on the list's parent, so
 * scrolling moves the enclosing container. Pressing Enter in the list runs the selected item's add
 * command. On load, the control subscribes a handler to its host window's Closed event, and that
 * handler only unsubscribes itself.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.Measurements;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Measurements
{
    internal sealed partial class MeasurementsControlView : UserControl
    {
        /// <summary>
        /// Registered under the name read from the property expression, with a default of false.
        /// </summary>
        public static readonly DependencyProperty HasBasicProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<MeasurementsControlView>(view => view.HasBasic),
            typeof(bool),
            typeof(MeasurementsControlView),
            new PropertyMetadata(false));
        public bool HasBasic
        {
            get => (bool)GetValue(HasBasicProperty);
            set => SetValue(HasBasicProperty, value);
        }
        
        public static readonly DependencyProperty GroupNameResourceIdProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<MeasurementsControlView>(view => view.GroupNameResourceId),
            typeof(string),
            typeof(MeasurementsControlView),
            new PropertyMetadata(null));
        public string GroupNameResourceId
        {
            get => (string)GetValue(GroupNameResourceIdProperty);
            set => SetValue(GroupNameResourceIdProperty, value);
        }

        /// <summary>
        /// With no metadata given, the default is null until the host binds a collection.
        /// </summary>
        public static readonly DependencyProperty MeasurementsProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<MeasurementsControlView>(view => view.Measurements),
            typeof(EventSourceCollection<MeasurementAddViewModel>),
            typeof(MeasurementsControlView));
        public EventSourceCollection<MeasurementAddViewModel> Measurements
        {
            get => (EventSourceCollection<MeasurementAddViewModel>)GetValue(MeasurementsProperty);
            set => SetValue(MeasurementsProperty, value);
        }
        
        public MeasurementsControlView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            // GetWindow returns null when the control is not inside any window, and then nothing
            // is subscribed.
            if (window == null)
            {
                return;
            }
            window.Closed += OnWindowClosed;

            void OnWindowClosed(object closedSender, EventArgs closedArgs)
            {
                window.Closed -= OnWindowClosed;
            }
        }

        /// <summary>
        /// Detaches itself after the first unload, so later unloads of this instance skip it.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnUnloaded;
        }

        private void MeasurementsList_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is not ListView)
            {
                return;
            }
            if (e.Handled)
            {
                return;
            }

            // Marking the original handled stops the list's own scrolling; a copy with the same
            // device, timestamp and delta goes to the parent instead.
            e.Handled = true;

            // Allow to bubble up to the parent
            MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = MouseWheelEvent,
                Source = sender
            };
            var parent = ((Control)sender).Parent as UIElement;
            
            // With no parent UIElement, the wheel event is simply swallowed.
            if (parent == null)
            {
                return;
            }
            
            parent.RaiseEvent(eventArg);
        }

        private void MeasurementsList_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Other keys stay unhandled and keep their default routing.
            if (e.Key != Key.Enter)
            {
                return;
            }
            AddSelectedMeasurement();
        }

        private void AddSelectedMeasurement()
        {
            // No selection, or a selected item of another type, does nothing; the command runs
            // with a null parameter.
            if (MeasurementsList.SelectedItem is not MeasurementAddViewModel addViewModel)
            {
                return;
            }
            
            addViewModel.AddMeasurementCommand.Execute(null);
        }
    }
}
