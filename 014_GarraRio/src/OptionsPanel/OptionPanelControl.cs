/*
 * Base user control for option panels that takes its style and default channel brush from
 * resources and mirrors view-model and layout settings into dependency properties. When
 * DataContext is first set, or set again after being null, OnPropertyChanged turns on isSuspended
 * and disables dispatcher processing around the base change handling. While suspended, measure
 * returns fallbackSize, arrange returns the given bounds, and rendering, render-size changes and
 * panel-position updates are skipped. OnDataContextChanged copies BetaFeature and PanelPosition
 * from an OptionsPanelViewModelBase and subscribes to the shared panel-position event, handing the
 * unsubscribe actions to the view model.
 */
using System.Windows;
using Velbebex.Services.OptionsPanel;
using System.Windows.Threading;
using Velbebex.Services.Layouts;
using System.Windows.Media;
using System.Reactive.Disposables;
using System.Windows.Controls;
using Converters;
using static System.FormattableString;

namespace GarraRio.Wpf.OptionsPanel
{
    internal class OptionPanelControl : UserControl
    {
        /// <summary>
        /// ShowChannelColorBar has only a getter, so this argument is its only source.
        /// </summary>
        public OptionPanelControl(bool showChannelColorBar = false)
        {
            this.Style = this.FindResource("OptionPanelControl") as Style;
            this.ShowChannelColorBar = showChannelColorBar;

            this.DataContextChanged += this.OnDataContextChanged;
            this.ChannelColor = this.FindResource("BrushA") as SolidColorBrush;
        }

        public static readonly DependencyProperty BetaFeatureProperty = DependencyProperty.Register($"{nameof(BetaFeature)}", typeof(bool), typeof(OptionPanelControl), new PropertyMetadata(false));
        public static readonly DependencyProperty ChannelColorProperty = DependencyProperty.Register($"{nameof(ChannelColor)}", typeof(Brush), typeof(OptionPanelControl));
        public static readonly DependencyProperty PanelPositionProperty = DependencyProperty.Register($"{nameof(PanelPosition)}", typeof(PanelPosition), typeof(OptionPanelControl));
        public static readonly DependencyProperty ChannelNameProperty = DependencyProperty.Register($"{nameof(ChannelName)}", typeof(string), typeof(OptionPanelControl));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register($"{nameof(Title)}", typeof(string), typeof(OptionPanelControl));

        /// <summary>
        /// True only inside a DataContext change whose old value was null; the layout, render and
        /// position overrides check it.
        /// </summary>
        protected bool isSuspended;
        /// <summary>
        /// Handle returned by DisableProcessing; disposing it lets the dispatcher resume processing
        /// queued work.
        /// </summary>
        protected DispatcherProcessingDisabled processingDisabled;
        protected Size fallbackSize = new Size(ValueTable.GetDouble(9), ValueTable.GetDouble(25));
        public bool ShowChannelColorBar { get; }

        protected override Size MeasureOverride(Size constraint)
        {
            return this.isSuspended ? this.fallbackSize : base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return this.isSuspended ? arrangeBounds : base.ArrangeOverride(arrangeBounds);
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Name.Equals("DataContext"))
            {
                // An old value of null means a first assignment or a reassignment after clearing,
                // and only then is the change wrapped in suspension.
                this.isSuspended = e.OldValue is null;
                if (this.isSuspended)
                {
                    this.processingDisabled = Dispatcher.CurrentDispatcher.DisableProcessing();
                }

                base.OnPropertyChanged(e);
                if (this.isSuspended)
                {
                    // The flag is cleared before Dispose so that work the dispatcher runs on
                    // resuming sees the control as active, and InvalidateVisual requests the
                    // render that OnRender skipped.
                    this.isSuspended = false;
                    this.processingDisabled.Dispose();
                    this.InvalidateVisual();
                }
            }
            else
            {
                base.OnPropertyChanged(e);
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not OptionsPanelViewModelBase vm)
            {
                return;
            }

            // BetaFeature becomes true for any non-empty BetaFeature string on the view model.
            this.SetValue(OptionPanelControl.BetaFeatureProperty, !string.IsNullOrEmpty(vm.BetaFeature));
            this.SetValue(OptionPanelControl.PanelPositionProperty, vm.PanelsPosition);
            // LayoutPreferences.Instance is shared, so the two disposables passed to ShouldDispose
            // remove this handler and the DataContextChanged handler when they are disposed.
            LayoutPreferences.Instance.PanelsPositionChanged += this.OnPanelsPositionChanged;
            vm.ShouldDispose(Disposable.Create(() => this.DataContextChanged -= this.OnDataContextChanged));
            vm.ShouldDispose(Disposable.Create(() => LayoutPreferences.Instance.PanelsPositionChanged -= this.OnPanelsPositionChanged));
        }

        private void OnPanelsPositionChanged(PanelPosition panelPosition)
        {
            // Updates arriving during suspension are dropped, not deferred; the value copied from
            // the view model stands until the next event.
            if (this.isSuspended)
            {
                return;
            }

            this.SetValue(OptionPanelControl.PanelPositionProperty, panelPosition);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (this.isSuspended)
            {
                return;
            }

            base.OnRender(drawingContext);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            if (this.isSuspended)
            {
                return;
            }

            base.OnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Read-only from outside; it is set only in OnDataContextChanged.
        /// </summary>
        public bool BetaFeature => (bool)this.GetValue(OptionPanelControl.BetaFeatureProperty);
        public Brush ChannelColor
        {
            get => (Brush)this.GetValue(OptionPanelControl.ChannelColorProperty);
            set => this.SetValue(OptionPanelControl.ChannelColorProperty, value);
        }

        public string ChannelName
        {
            get => (string)this.GetValue(OptionPanelControl.ChannelNameProperty);
            set => this.SetValue(OptionPanelControl.ChannelNameProperty, value);
        }

        public string Title
        {
            get => (string)this.GetValue(OptionPanelControl.TitleProperty);
            set => this.SetValue(OptionPanelControl.TitleProperty, value);
        }

        public PanelPosition PanelPosition
        {
            get => (PanelPosition)this.GetValue(OptionPanelControl.PanelPositionProperty);
            set => this.SetValue(OptionPanelControl.PanelPositionProperty, value);
        }
    }
}
