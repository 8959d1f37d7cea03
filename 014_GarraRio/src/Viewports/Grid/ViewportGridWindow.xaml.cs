/*
 * Keeps a window's read-only IsLightboxOpen flag in step with lightbox opening and closing events.
 * In a secondary window, it also reveals an exit-full-screen overlay when the mouse nears the top
 * edge or a quick, straight downward stylus swipe starts there. The constructor subscribes to both
 * events on the main scheduler, and OnClosing disposes the subscriptions. Key-up events go to the
 * keyboard service unless they come from a text box. The stylus handlers share touchDownPoint and
 * touchDownTimestamp: stylus down records them, and stylus up reads and clears them.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.WPF;
using GarraRio.Wpf.Controls;
using Velbebex.MVVM.IoC;
using Velbebex.Services.EventPublishers;

namespace GarraRio.Wpf.Viewports.Grid
{
    internal sealed partial class ViewportGridWindow
    {
        /// <summary>
        /// Subscriptions made in the constructor and disposed in OnClosing, so the handlers stop
        /// being called for a closed window.
        /// </summary>
        private readonly IDisposable lightboxOpeningDisposable;
        private readonly IDisposable lightboxClosingDisposable;

        private readonly bool isSecondaryWindow;
        /// <summary>
        /// Whether the pointer was in the top strip at the last mouse move; the overlay's
        /// AutoHideCondition reads it, so auto-hide is refused while the pointer stays there.
        /// </summary>
        private bool exitFullScreenOverlayShown;
        /// <summary>
        /// Set only by a stylus down inside the top strip of a secondary window; null means no
        /// swipe is being tracked, so stylus up ignores touches that began lower.
        /// </summary>
        private Point? touchDownPoint;
        /// <summary>
        /// Millisecond timestamp of that stylus down, used at stylus up to require the swipe to
        /// finish within one second.
        /// </summary>
        private int touchDownTimestamp;

        /// <summary>
        /// Registered read-only so only this class can change the flag through the key, while
        /// others can still read or bind to IsLightboxOpenProperty.
        /// </summary>
        private static readonly DependencyPropertyKey IsLightboxOpenPropertyKey =
            DependencyProperty.RegisterReadOnly(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportGridWindow>(p => p.IsLightboxOpen),
                typeof(bool),
                typeof(ViewportGridWindow),
                new PropertyMetadata(false));
        public static readonly DependencyProperty IsLightboxOpenProperty = IsLightboxOpenPropertyKey.DependencyProperty;
        public static readonly DependencyProperty WindowContentProperty =
            DependencyProperty.Register(
                 ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportGridWindow>(p => p.WindowContent),
                 typeof(UIElement),
                 typeof(ViewportGridWindow),
                 new PropertyMetadata(null));

        public bool IsLightboxOpen
        {
            get { return (bool)GetValue(IsLightboxOpenProperty); }
            protected set { SetValue(IsLightboxOpenPropertyKey, value); }
        }

        public UIElement WindowContent
        {
            get { return (UIElement)GetValue(WindowContentProperty); }
            set { SetValue(WindowContentProperty, value); }
        }

        private readonly IEventPublisher eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>();
        private readonly Velbebex.MVVM.Interfaces.ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>();
        private readonly Velbebex.MVVM.Interfaces.IKeyboardService keyboardService = VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.IKeyboardService>();

        public ViewportGridWindow(bool isSecondaryWindow = false)
        {
            this.isSecondaryWindow = isSecondaryWindow;
            this.InitializeComponent();

            this.lightboxOpeningDisposable =
                this.eventPublisher.GetEvent<LightboxOpeningEvent>()
                .ObserveOn(this.synchronizer.MainScheduler)
                .Subscribe(this.LightboxOpeningEventReceived);
            this.lightboxClosingDisposable =
                this.eventPublisher.GetEvent<LightboxClosingEvent>()
                .ObserveOn(this.synchronizer.MainScheduler)
                .Subscribe(this.LightboxClosingEventReceived);

            // Only a secondary window activates the overlay; the mouse and stylus handlers also
            // return early otherwise.
            this.ExitFullScreenOverlay.IsActive = this.isSecondaryWindow;
            this.ExitFullScreenOverlay.AutoHideCondition = () => !this.exitFullScreenOverlayShown;

            this.Background = (SolidColorBrush)FindResource("DefaultBackgroundBrush");
        }

        #region Overrides of Window

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            this.lightboxOpeningDisposable.Dispose();
            this.lightboxClosingDisposable.Dispose();
        }

        #endregion

        #region Overrides of UIElement

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            // We don't want the keyboard service to handle events that are
            // directed at textboxes
            if (e.OriginalSource is TextBox)
            {
                return;
            }
            var key = KeyExtractor.GetKeyCombination(e);
            // Handled takes the service's result, so an unrecognised combination keeps routing to
            // other handlers.
            e.Handled = this.keyboardService.HandleKeySequence(key);
        }

        #endregion

        private void ViewportGridWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves carrying a StylusDevice come from touch, which the swipe handlers deal with
            // instead.
            if (!this.isSecondaryWindow || e.StylusDevice != null)
            {
                return;
            }

            var p = e.GetPosition(this);
            // Comparing old and new state makes the overlay react only to transitions: ShowOverlay
            // on entering the strip, TryAutoHide on leaving it, and nothing for moves that stay in
            // either region.
            var wasExitFullScreenOverlayShown = this.exitFullScreenOverlayShown;
            this.exitFullScreenOverlayShown = p.Y <= Converters.ValueTable.GetDouble(15);
            if (!wasExitFullScreenOverlayShown && this.exitFullScreenOverlayShown)
            {
                this.ExitFullScreenOverlay.ShowOverlay();
            }
            if (wasExitFullScreenOverlayShown && !this.exitFullScreenOverlayShown)
            {
                this.ExitFullScreenOverlay.TryAutoHide();
            }
        }

        private void ViewportGridWindow_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            if (!this.isSecondaryWindow)
            {
                return;
            }

            var p = e.StylusDevice.GetPosition(this);
            // Touches at or below the threshold leave touchDownPoint as it was.
            if (!(p.Y < Converters.ValueTable.GetDouble(15)))
            {
                return;
            }
            this.touchDownPoint = p;
            this.touchDownTimestamp = e.Timestamp;
        }

        private void ViewportGridWindow_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            if (!this.isSecondaryWindow || !this.touchDownPoint.HasValue)
            {
                return;
            }
            var p = e.StylusDevice.GetPosition(this);
            // All four tests must pass. Downward travel must be above a minimum but below
            // ActualHeight divided by a ValueTable factor, sideways drift must stay under a limit,
            // and the swipe must take under 1000 ms. For example, down at timestamp 5000 and up at
            // 5800 is fast enough, but up at 6200 is not.
            var isShortEnough = (p.Y - this.touchDownPoint.Value.Y) < this.ActualHeight / Converters.ValueTable.GetDouble(16);
            var isDragDown = (p.Y - this.touchDownPoint.Value.Y) > Converters.ValueTable.GetDouble(10);
            var isStraight = Math.Abs(this.touchDownPoint.Value.X - p.X) < Converters.ValueTable.GetDouble(10);
            var isFastEnough = (e.Timestamp - this.touchDownTimestamp) < TimeSpan.FromSeconds(1).TotalMilliseconds;
            // Cleared before the checks, so every stylus up consumes the recorded touch whether or
            // not it counts as a swipe.
            this.touchDownPoint = null;

            if (isShortEnough && isDragDown && isStraight && isFastEnough)
            {
                this.ExitFullScreenOverlay.ShowOverlay();
                this.ExitFullScreenOverlay.TryAutoHide();
            }
        }

        /// <summary>
        /// Runs on the main scheduler through ObserveOn, which matters because dependency
        /// properties must be set on the window's own thread.
        /// </summary>
        private void LightboxOpeningEventReceived(LightboxOpeningEvent openingEvent)
        {
            this.IsLightboxOpen = true;
        }

        private void LightboxClosingEventReceived(LightboxClosingEvent closingEvent)
        {
            this.IsLightboxOpen = false;
        }
    }
}
