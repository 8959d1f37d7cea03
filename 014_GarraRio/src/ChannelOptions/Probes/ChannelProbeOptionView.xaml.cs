using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using Velbebex.Interfaces.DalDefinitions.Probes;
using Velbebex.ViewModels.ChannelOptions.Probes;
using Velbebex.MVVM.Base;
using Velbebex.Services.Helpers;
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.ChannelOptions.Probes
{
    /// <summary>
    /// Interaction logic for ChannelProbeOptionView.xaml
    /// </summary>
    internal partial class ChannelProbeOptionView : UserControl
    {
        #region =-=-=-=-=-=-=-=-=-=-=-=-= Lifecycle

        /// <summary>
        /// Constructor
        /// </summary>
        public ChannelProbeOptionView()
        {
            InitializeComponent();

            // Subscribing in the constructor also catches the first DataContext assignment made
            // after construction.
            this.DataContextChanged += OnDataContextChanged;
        }
        #endregion

        #region =-=-=-=-=-=-=-=-=-=-=-=-= UI events

        /// <summary>
        /// ListView loaded - scroll to the top!
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">args</param>
        private void OnProbeListLoaded(object sender, RoutedEventArgs e)
        {
            // we'd prefer this behaviour, rather than trying to remember where we were:
            ScrollToTop();
            // The view is reset to the top first, and only then moved to the selection if the
            // selection lies outside the viewport.
            ScrollToSelectedProbe();
        }

        /// <summary>
        /// On Mouse wheel, determine whether the event should be forwarded to
        /// the listview's parent, or to the child item.
        /// </summary>
        /// <param name="sender">event sender - expected to be a <see cref="ListView"/></param>
        /// <param name="e">e.g. wheel direction</param>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {    
            // The listview would otherwise consume the wheel event itself.
            // If the originating child element was a plain control we want the parent to
            // scroll, but if the child was a numeric entry field then we want to leave
            // the wheel to that field.
            if (sender is not ListView)
            {
                return;
            }

            ListView listView = (ListView)sender;
            // Events already handled elsewhere are neither forwarded nor changed.
            if (false == e.Handled)
            {
                if (e.OriginalSource is DependencyObject)
                {
                    // If we've captured an Up/Down box, then leave it to that box
                    if (e.OriginalSource is UpDownImage)
                    {
                        // The event is left unhandled here, so the up/down box keeps the wheel.
                        return;
                    }

                    if (IsScrollableTextBox(e.OriginalSource, listView))
                    {
                        return;
                    }
                }

                // Forward the event "as is" to the parent for vertical scrolling.
                e.Handled = true;

                // A fresh args object is raised because the original is now marked handled and
                // would stop bubbling. The copy starts again at the parent, so an outer
                // ScrollViewer can scroll the page.
                MouseWheelEventArgs forwardedArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                forwardedArgs.RoutedEvent = UIElement.MouseWheelEvent;
                forwardedArgs.Source = sender;

                // The event has already been marked handled, so with no logical parent the wheel
                // movement is swallowed.
                UIElement parent = listView.Parent as UIElement;
                
                if (parent == null)
                {
                    return;
                }

                parent.RaiseEvent(forwardedArgs);
            }
        }
        #endregion

        #region =-=-=-=-=-=-=-=-=-=-=-=-= Calculations & utilities

        /// <summary>
        /// Scroll to the top of the containing window - if any!
        /// </summary>
        private void ScrollToTop()
        {
            ScrollViewer controlledAncestorOfType = VisualTreeQueries.FindAncestor<ScrollViewer>(this);
            if (controlledAncestorOfType == null)
            {
                return;
            }
            controlledAncestorOfType.ScrollToTop();
        }

        /// <summary>
        /// Scroll down to the location of selected element. If the selected element's widget
        /// is already fully visible then don't apply any scrolling actions.
        /// </summary>
        private void ScrollToSelectedProbe()
        {
            double viewBottom;

            ScrollViewer vendorExtAncestorOfType = VisualTreeQueries.FindAncestor<ScrollViewer>(this);
            if (vendorExtAncestorOfType == null)
            {
                return;
            }

            List<SelectedButton> buttons = VisualTreeQueries.CollectDescendants<SelectedButton>(this);

            // Only visible buttons are measured, so hidden items are never chosen as the scroll
            // target.
            SelectedButton[] visibleButtons = buttons.Where((SelectedButton button) => button.IsVisible).ToArray();
            
            SelectedButton firstSelected = visibleButtons.FirstOrDefault((SelectedButton button) => button.IsSelected);

            SelectedButton lastSelected = visibleButtons.LastOrDefault((SelectedButton button) => button.IsSelected);

            // Location of start of the containing button
            Point? firstLocation = firstSelected?.TransformToAncestor(vendorExtAncestorOfType)
                .Transform(new Point(0.0, 0.0));

            // Location of the start of the last selected button
            Point? lastLocation = lastSelected?.TransformToAncestor(vendorExtAncestorOfType)
                .Transform(new Point(0.0, 0.0));

            // With no visible selected button there is nothing to bring into view, and the current
            // offset is kept.
            if (!firstLocation.HasValue || !lastLocation.HasValue)
            {
                return;
            }

            // Absolute location of the scrollviewer
            double viewTop = vendorExtAncestorOfType.VerticalOffset;
            viewBottom = viewTop + vendorExtAncestorOfType.ActualHeight;
            // Calculate the location of the buttons in absolute terms, if the scroll view were not there
            double buttonTop = firstLocation.Value.Y + vendorExtAncestorOfType.VerticalOffset;
            // Both values are in scroll-content terms. Example: offset 200, first button at Y -40
            // gives top 160; last button at Y 300 with height 50 gives bottom 550. With a viewer
            // height of 300 the view covers 200..500, so this selection needs scrolling.
            double buttonBottom = lastLocation.Value.Y + vendorExtAncestorOfType.VerticalOffset + ((lastSelected == null) ? 0.0 : lastSelected.ActualHeight);
            if (buttonTop >= viewTop && buttonBottom <= viewBottom)
            {
                return;
            }

            double viewHeight = vendorExtAncestorOfType.ActualHeight;

            // This control's own height is passed as the content height of the scroll viewer.
            double contentHeight = ActualHeight;

            double offset = CommonUiHelper.GetYOffsetScrollValueBetweenWidgets(buttonTop, buttonBottom, viewHeight, contentHeight);
            
            if (vendorExtAncestorOfType != null)
            {
                // Apply the offset
                vendorExtAncestorOfType.ScrollToVerticalOffset(offset);
            }
        }

        #endregion

        #region =-=-=-=-=-=-=-=-=-=-=-=-= Static utilities

        /// <summary>
        /// Check whether the given element, or one of its parents below the given root element,
        /// is a numeric entry field (calculator textbox or up/down group).
        /// </summary>
        /// <param name="originalElement"></param>
        /// <param name="root"></param>
        /// <returns></returns>
        private static bool IsScrollableTextBox(object originalElement, ListView root)
        {
            DependencyObject dependencyObject = originalElement as DependencyObject;

            DependencyObject current = dependencyObject;
            while (true)
            {
                DependencyObject parent = current;
                // The walk stops at the ListView, so numeric fields outside the list never keep
                // the wheel.
                if (parent == root)
                {
                    return false;
                }

                if (parent is CalculatorTextBox || parent is UpDownGroup)
                {
                    return true;
                }

                // The logical tree is walked, not the visual tree. A null parent means the top was
                // reached without finding a numeric field.
                current = LogicalTreeHelper.GetParent(parent);
                if (current == null)
                {
                    return false;
                }
            }
        }

        #endregion

        #region =-=-=-=-=-=-=-=-=-=-=-=-= Data Model Driven Scrolling behaviour

        /// <summary>
        /// Bind to data context changes on this user control, so that the probe
        /// changes of the new view model can be followed.
        /// </summary>
        /// <param name="sender">Event send</param>
        /// <param name="e">Incoming value / existing value</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as ChannelProbeOptionViewModel;

            // Data contexts of any other type are ignored, and no probe changes are followed for
            // them.
            if(viewModel == null)
            {
                return;
            }

            // The probe-change subscription is handed to the view model's ShouldDispose.
            viewModel.ShouldDispose(viewModel.AttachMethodUp(() => viewModel.Probe, OnProbeChanged));
        }

        /// <summary>
        /// Probe changed - scroll to it after a short delay, so that the list has been updated.
        /// </summary>
        /// <param name="probe">the new probe</param>
        private void OnProbeChanged(IProbeIdentifier probe)
        {
            // The 70 ms wait gives the list time to update before positions are measured. The
            // continuation runs on a thread-pool thread, not the UI thread.
            Task.Delay(70).ContinueWith(OnProbeSelectionChanged);
        }

        /// <summary>
        /// Method to response to the probe selection update. This is separate from the
        /// binding target only so that we can make sure the UI updates happen on the
        /// correct thread (View/UI thread).
        /// </summary>
        /// <param name="obj"></param>
        private void OnProbeSelectionChanged(Task obj)
        {
            // The visual tree may only be read and scrolled on the UI thread. Invoke blocks the
            // pool thread until the scroll has been applied.
            Dispatcher.Invoke(ScrollToSelectedProbe);
        }
        #endregion
	}

	/// <summary>
	/// Interaction logic for CustomProbeParentButtonView.xaml
	/// </summary>
	internal partial class CustomProbeParentButtonView : UserControl
	{
		#region =-=-=-=-=-=-=-=-=-=-=-=-= Lifecycle

		/// <summary>
		/// Constructor
		/// </summary>
		public CustomProbeParentButtonView()
		{
			InitializeComponent();
		}
		#endregion
	}

	/// <summary>
	/// Interaction logic for IntelligentX1ProbeParentButtonView.xaml
	/// </summary>
	internal partial class IntelligentX1ProbeParentButtonView : UserControl
	{
		#region =-=-=-=-=-=-=-=-=-=-=-=-= Lifecycle

		/// <summary>
		/// Constructor
		/// </summary>
		public IntelligentX1ProbeParentButtonView()
		{
			InitializeComponent();
		}
		#endregion
	}

	/// <summary>
	/// Interaction logic for ManageProbesView.xaml
	/// </summary>
	internal partial class ManageProbesView : UserControl
	{
		#region =-=-=-=-=-=-=-=-=-=-=-=-= Lifecycle

		/// <summary>
		/// Constructor
		/// </summary>
		public ManageProbesView()
		{
			InitializeComponent();
		}
		#endregion
	}
}
