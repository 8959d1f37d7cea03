/*
 * A toolbar button that owns a context help popup: clicks toggle it, and outside clicks, touch
 * releases or the pointer leaving the main window off the popup close it. The help text, hyperlink
 * and hyperlink visibility properties pass each change straight to the popup through change
 * callbacks, while placement and offsets are copied only once, in OnInitialized. Popup Opened and
 * Closed handlers, attached while the button is loaded, start mouse capture and a touch listener
 * and later stop them. Two flags shared by all handlers record whether touch input is in play and
 * whether a dismissal should swallow the next click.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

#endregion

namespace GarraRio.Wpf.Controls.Buttons
{
    #region Using Directives

    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;

    using static Velbebex.MVVM.Extensions.ExpressionExtensions;

    #endregion

    internal sealed partial class ThemedToolTipButton : SelectedButton
    {
        /// <summary>
        /// Each registration takes its name from the lambda, so the registered name matches the CLR
        /// property, here "ButtonIconResourceId".
        /// </summary>
        public static readonly DependencyProperty ButtonIconResourceIdProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedToolTipButton>(x => x.ButtonIconResourceId),
                                        typeof(string),
                                        typeof(ThemedToolTipButton),
                                        new PropertyMetadata("DefaultToolBarToolTipIcon"));

        public string ButtonIconResourceId
        {
            get => (string)GetValue(ButtonIconResourceIdProperty);
            set => SetValue(ButtonIconResourceIdProperty, value);
        }

        /// <summary>
        /// Copies HelpTextResourceId to the popup's HelpId; a value that is not a string arrives as
        /// null through the as cast. The popup field is set by its initializer before any
        /// constructor code runs, so this callback can safely run while XAML sets properties.
        /// </summary>
        private static void HelpId_Changed(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ThemedToolTipButton button)
                button.contextHelpPopup.HelpId = e.NewValue as string;
        }

        /// <summary>
        /// The empty default does not trigger the callback, because registering a default is not a
        /// change, so the popup keeps its own HelpId until a value is set.
        /// </summary>
        public static readonly DependencyProperty HelpTextResourceIdProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedToolTipButton>(x => x.HelpTextResourceId),
                                        typeof(string),
                                        typeof(ThemedToolTipButton),
                                        new PropertyMetadata("", HelpId_Changed));

        private static void HelpHyperlinkResourceId_Changed(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ThemedToolTipButton button)
                button.contextHelpPopup.HyperlinkId = e.NewValue as string;
        }

        /// <summary>
        /// The is true test turns anything other than a boxed true, null included, into false.
        /// </summary>
        private static void HelpHyperlink_Changed(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is ThemedToolTipButton button)
                button.contextHelpPopup.IsHyperlinkVisible = e.NewValue is true;
        }

        public string HelpTextResourceId
        {
            get => (string)GetValue(HelpTextResourceIdProperty);
            set => SetValue(HelpTextResourceIdProperty, value);
        }

        public static readonly DependencyProperty HelpHyperlinkResourceIdProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedToolTipButton>(x => x.HelpHyperlinkResourceId),
                                        typeof(string),
                                        typeof(ThemedToolTipButton),
                                        new PropertyMetadata("", HelpHyperlinkResourceId_Changed));

        public string HelpHyperlinkResourceId
        {
            get => (string)GetValue(HelpHyperlinkResourceIdProperty);
            set => SetValue(HelpHyperlinkResourceIdProperty, value);
        }

        public static readonly DependencyProperty HelpHyperlinkVisibilityProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedToolTipButton>(x => x.HelpHyperlinkVisibility),
                                        typeof(bool),
                                        typeof(ThemedToolTipButton),
                                        new PropertyMetadata(false, HelpHyperlink_Changed));

        public bool HelpHyperlinkVisibility
        {
            get => (bool)GetValue(HelpHyperlinkVisibilityProperty);
            set => SetValue(HelpHyperlinkVisibilityProperty, value);
        }

        public static readonly DependencyProperty IsInvertedProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedToolTipButton>(x => x.IsInverted),
                                        typeof(bool),
                                        typeof(ThemedToolTipButton),
                                        new PropertyMetadata(false));

        public bool IsInverted
        {
            get => (bool)GetValue(IsInvertedProperty);
            set => SetValue(IsInvertedProperty, value);
        }

        public static readonly DependencyProperty PopupPlacementModeProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedToolTipButton>(x => x.PopupPlacementMode),
                                        typeof(PlacementMode),
                                        typeof(ThemedToolTipButton),
                                        new PropertyMetadata(PlacementMode.Bottom));

        public PlacementMode PopupPlacementMode
        {
            get => (PlacementMode)GetValue(PopupPlacementModeProperty);
            set => SetValue(PopupPlacementModeProperty, value);
        }

        public static readonly DependencyProperty PopupHorizontalOffsetProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedToolTipButton>(x => x.PopupHorizontalOffset),
                                        typeof(double),
                                        typeof(ThemedToolTipButton),
                                        new PropertyMetadata());

        public double PopupHorizontalOffset
        {
            get => (double)GetValue(PopupHorizontalOffsetProperty);
            set => SetValue(PopupHorizontalOffsetProperty, value);
        }

        public static readonly DependencyProperty PopupVerticalOffsetProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedToolTipButton>(x => x.PopupVerticalOffset),
                                        typeof(double),
                                        typeof(ThemedToolTipButton),
                                        new PropertyMetadata());

        public double PopupVerticalOffset
        {
            get => (double)GetValue(PopupVerticalOffsetProperty);
            set => SetValue(PopupVerticalOffsetProperty, value);
        }

        /// <summary>
        /// The field name contains Offset, but it is registered as "PopupOpen" because the name
        /// comes from the lambda. The popup's Opened and Closed handlers set it so that it follows
        /// the popup's state.
        /// </summary>
        public static readonly DependencyProperty PopupOpenOffsetProperty =
            DependencyProperty.Register(GetPropertyNameFromTypedExpression<ThemedToolTipButton>(x => x.PopupOpen),
                                        typeof(bool),
                                        typeof(ThemedToolTipButton),
                                        new PropertyMetadata(false));

        public bool PopupOpen
        {
            get => (bool)GetValue(PopupOpenOffsetProperty);
            set => SetValue(PopupOpenOffsetProperty, value);
        }

        /// <summary>
        /// Created with the button and never replaced, so every callback and handler uses it
        /// without a null check.
        /// </summary>
        private readonly ContextHelpPopup contextHelpPopup = new ContextHelpPopup();

        /// <summary>
        /// Runs after XAML has set its properties, so the IsSelected and IsInverted assignments
        /// here replace any markup values. It also subscribes to MouseLeave on the main view, which
        /// must be a Window for that cast to yield an object.
        /// </summary>
        protected override void OnInitialized(EventArgs ea)
        {
            base.OnInitialized(ea);
            IsSelected = false;

            // Placement and both offsets are read only here; later changes to PopupPlacementMode
            // or the offsets never reach the popup because those properties have no change
            // callbacks.
            contextHelpPopup.Placement = PopupPlacementMode;

            (VelbebexIoC.Default.Resolve<IViewLocator>().MainView as Window).MouseLeave += OnMouseLeave;

            contextHelpPopup.HorizontalOffset = PopupHorizontalOffset;

            IsInverted = false;

            contextHelpPopup.VerticalOffset = PopupVerticalOffset;

            // Passing true for handledEventsToo makes these handlers run even when Loaded or
            // Unloaded was already marked handled.
            AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(OnLoaded), true);
            AddHandler(FrameworkElement.UnloadedEvent, new RoutedEventHandler(OnUnLoaded), true);

            // WPF calls this only when Placement is PlacementMode.Custom.
            contextHelpPopup.CustomPopupPlacementCallback = ContextHelpPosition;

            contextHelpPopup.PlacementTarget = this;
        }

        /// <summary>
        /// Closes the popup when the pointer leaves the main window, unless the pointer is over the
        /// popup. Setting ignoreMouseOutside lets OnClick skip reopening if a click follows the
        /// dismissal.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (!contextHelpPopup.IsOpen)
                return;

            if (contextHelpPopup.IsMouseOver)
                return;

            ignoreTouchOutside = false;
            ignoreMouseOutside = true;
            contextHelpPopup.IsOpen = false;
        }

        /// <summary>
        /// Returns a single position to the right of the button. For example, a target width of 40
        /// and an offset of (5, 3) give (45, 3): 5 units past the right edge and 3 below the top.
        /// The horizontal primary axis lets WPF flip the popup sideways if it does not fit.
        /// </summary>
        private CustomPopupPlacement[] ContextHelpPosition(Size popupSize, Size targetSize, Point offset)
        {
            var points = new CustomPopupPlacement[1];

            points[0] = new CustomPopupPlacement(
               new Point(offset.X + targetSize.Width,
                         offset.Y),
               PopupPrimaryAxis.Horizontal);
            return points;
        }

        /// <summary>
        /// Popup events are hooked only while the button is in the tree and unhooked in OnUnLoaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            contextHelpPopup.Opened += Popup_OnOpened;
            contextHelpPopup.Closed += Popup_OnClosed;
        }

        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            contextHelpPopup.Opened -= Popup_OnOpened;
            contextHelpPopup.Closed -= Popup_OnClosed;
        }

        /// <summary>
        /// The touch handler is removed before it is added again, so repeated opens never leave
        /// more than one subscription. SubTree capture makes presses and releases outside the
        /// button raise the OutsideCapturedElement events, and both go to the same closing handler.
        /// Clearing ignoreTouchOutside starts each open session in mouse mode.
        /// </summary>
        private void Popup_OnOpened(object? sender, EventArgs e)
        {
            PopupOpen = true;

            Touch.FrameReported -= Touch_FrameReported;
            AddHandler(Mouse.PreviewMouseUpOutsideCapturedElementEvent, new MouseButtonEventHandler(Popup_PreviewMouseUpOutsideCapturedElement), true);
            ignoreTouchOutside = false;

            Touch.FrameReported += Touch_FrameReported;
            Mouse.Capture(this, CaptureMode.SubTree);
            AddHandler(Mouse.PreviewMouseDownOutsideCapturedElementEvent, new MouseButtonEventHandler(Popup_PreviewMouseUpOutsideCapturedElement), true);
        }

        /// <summary>
        /// Undoes the open-time setup: clears both flags, stops the touch listener, releases
        /// capture and sets PopupOpen to false.
        /// </summary>
        private void Popup_OnClosed(object? sender, EventArgs e)
        {
            ignoreTouchOutside = false;
            Touch.FrameReported -= Touch_FrameReported;

            ignoreMouseOutside = false;
            ReleaseMouseCapture();

            PopupOpen = false;
        }

        /// <summary>
        /// Touch.FrameReported is application-wide, so any touch frame while the popup is open
        /// switches the session to touch mode.
        /// </summary>
        private void Touch_FrameReported(object? sender, TouchFrameEventArgs e)
        {
            ignoreTouchOutside = true;
        }

        /// <summary>
        /// Mouse mode: the first press or release outside the button closes the popup. Touch mode:
        /// it returns early and OnMouseUp closes the popup instead.
        /// </summary>
        private void Popup_PreviewMouseUpOutsideCapturedElement(object? sender, MouseButtonEventArgs e)
        {
            if (ignoreTouchOutside)
                return;

            if (!contextHelpPopup.IsOpen)
                return;

            contextHelpPopup.IsOpen = false;
            ignoreMouseOutside = true;
        }

        /// <summary>
        /// Touch mode only: a mouse up on the button while the popup is open closes it and returns
        /// to mouse mode. The ignoreMouseOutside flag then stops OnClick from reopening the popup
        /// straight away.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            if (!ignoreTouchOutside)
                return;

            if (!contextHelpPopup.IsOpen)
                return;

            ignoreMouseOutside = true;
            ignoreTouchOutside = false;
            contextHelpPopup.IsOpen = false;
        }
        
        /// <summary>
        /// Open popup: the click closes it. Closed popup with no pending dismissal: the click opens
        /// it. Closed popup right after a dismissal that set ignoreMouseOutside: both flags are
        /// cleared and the popup stays shut. Popup_OnClosed also clears ignoreMouseOutside, so this
        /// last case holds only if the click is handled first.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            if (!contextHelpPopup.IsOpen && ignoreMouseOutside)
            {
                ignoreTouchOutside = false;
                ignoreMouseOutside = false;
                return;
            }

            contextHelpPopup.IsOpen = !contextHelpPopup.IsOpen;
        }
        
        /// <summary>
        /// Set by any touch frame while the popup is open; cleared on open, on close, and whenever
        /// this class closes the popup by touch or by leaving the window.
        /// </summary>
        private bool ignoreTouchOutside;
        /// <summary>
        /// Set whenever this class dismisses the popup itself; cleared by Popup_OnClosed or by the
        /// click it swallows.
        /// </summary>
        private bool ignoreMouseOutside;
    }
}
