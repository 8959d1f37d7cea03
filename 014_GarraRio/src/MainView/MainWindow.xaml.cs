/*
 * Hosts the application's main window: it resolves its services from the IoC container, takes the
 * view model as DataContext and exposes column widths, column indices and a span as dependency
 * properties. These are recomputed whenever the view model's panel position or options-panel
 * behaviour changes. Key-ups go to the keyboard service, dropped files go to the open-file
 * command, and lightbox events show or hide the dialog overlay while blocking shortcuts. Closing
 * can be intercepted by a confirmation dialog. Its yes callback sets _shouldExit and schedules
 * another Close, which then passes through.
 */
using Converters;
using MdXaml;
using Velbebex.Common;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Oem;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.WPF;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.Feedback;
using Velbebex.Services.Layouts;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using GarraRio.Wpf.Helpers.PopupService;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace GarraRio.Wpf.MainView
{
    /// Interaction logic for MainWindow.xaml
    internal sealed partial class MainWindow : Window
    {
        private readonly IKeyboardService _keyboardService;
        private readonly IMessageService _messageService;
        private readonly IEventPublisher _eventPublisher;
        private readonly IUsageTimeService _usageTimeService;
        /// <summary>
        /// Kept apart from _subscriptions and disposed individually once closing is not cancelled.
        /// </summary>
        private readonly IDisposable _lightboxOpeningSubscription;
        private readonly IDisposable _lightboxClosingSubscription;
        /// <summary>
        /// Holds the view-model property attachments made in the constructor, disposed together
        /// with the lightbox subscriptions on a completed close.
        /// </summary>
        private readonly CompositeDisposable _subscriptions;
        private readonly MainWindowViewModel _mainWindowViewModel;
        /// <summary>
        /// Becomes true only in a confirmation dialog's yes callback; after that, OnClosingInternal
        /// returns at once so the next close is not cancelled again.
        /// </summary>
        private bool _shouldExit;
        /// <summary>
        /// Set from lightbox events and read by the key-up and mouse-up handlers to suppress
        /// shortcuts and mark clicks handled.
        /// </summary>
        private bool _isLightboxOpen;

        /// <summary>
        /// The chained parameterless constructor runs first, so _eventPublisher and _subscriptions
        /// already exist when the subscriptions below are made.
        /// </summary>
        public MainWindow(MainWindowViewModel mainWindowViewModel)
            : this()
        {
            _mainWindowViewModel = mainWindowViewModel;
            DataContext = mainWindowViewModel;

            _lightboxOpeningSubscription = _eventPublisher.GetEvent<LightboxOpeningEvent>().Subscribe(OnLightboxOpeningEvent);
            _lightboxClosingSubscription = _eventPublisher.GetEvent<LightboxClosingEvent>().Subscribe(OnLightboxClosingEvent);

            _subscriptions.Add(_mainWindowViewModel.AttachMethodUp(() => _mainWindowViewModel.PanelsPosition, UpdateColumns));
            _subscriptions.Add(_mainWindowViewModel.AttachMethodUp(() => _mainWindowViewModel.OptionsPanelOverGraph, OnOptionsPanelOverGraphChangedInternal));
            // Applies the current view-model values at construction, so the layout matches them
            // before any change notification arrives.
            UpdateColumns(_mainWindowViewModel.PanelsPosition);
            OnOptionsPanelOverGraphChangedInternal(_mainWindowViewModel.OptionsPanelOverGraph);
        }

        public MainWindow()
        {
            _keyboardService = VelbebexIoC.Default.Resolve<IKeyboardService>();
            _messageService = VelbebexIoC.Default.Resolve<IMessageService>();
            _eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>();
            _usageTimeService = VelbebexIoC.Default.Resolve<IUsageTimeService>();
            _subscriptions = new CompositeDisposable();
            InitializeComponent();
            // These are static dispatcher events; while any thread-modal window is up, file drops
            // onto this window are switched off.
            ComponentDispatcher.EnterThreadModal += OnEnterModal;
            ComponentDispatcher.LeaveThreadModal += OnLeaveModal;
            AllowDrop = true;
        }
        /// <summary>
        /// Five layout values are exposed as dependency properties so they can take part in WPF
        /// binding and change notification.
        /// </summary>
        public GridLength FirstColumnWidth
        {
            get { return (GridLength)GetValue(FirstColumnWidthProperty); }
            set { SetValue(FirstColumnWidthProperty, value); }
        }
        public GridLength SecondColumnWidth
        {
            get { return (GridLength)GetValue(SecondColumnWidthProperty); }
            set { SetValue(SecondColumnWidthProperty, value); }
        }
        public int OptionsPanelColumn
        {
            get { return (int)GetValue(OptionsPanelColumnProperty); }
            set { SetValue(OptionsPanelColumnProperty, value); }
        }
        public int ViewportColumn
        {
            get { return (int)GetValue(ViewportColumnProperty); }
            set { SetValue(ViewportColumnProperty, value); }
        }
        public int SharedSpan
        {
            get { return (int)GetValue(SharedSpanProperty); }
            set { SetValue(SharedSpanProperty, value); }
        }
        /// <summary>
        /// The registered defaults (Auto, Star, options panel 0, viewport 1, span 1) equal what the
        /// two update methods produce for TopBottom with the panel not over the graph.
        /// </summary>
        public static readonly DependencyProperty FirstColumnWidthProperty = DependencyProperty.Register(
            nameof(FirstColumnWidth),
            typeof(GridLength),
            typeof(MainWindow),
            new PropertyMetadata(new GridLength(1, GridUnitType.Auto)));
        public static readonly DependencyProperty SecondColumnWidthProperty = DependencyProperty.Register(
            nameof(SecondColumnWidth),
            typeof(GridLength),
            typeof(MainWindow),
            new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public static readonly DependencyProperty OptionsPanelColumnProperty = DependencyProperty.Register(
            nameof(OptionsPanelColumn),
            typeof(int),
            typeof(MainWindow),
            new PropertyMetadata(0));
        public static readonly DependencyProperty ViewportColumnProperty = DependencyProperty.Register(
            nameof(ViewportColumn),
            typeof(int),
            typeof(MainWindow),
            new PropertyMetadata(1));
        public static readonly DependencyProperty SharedSpanProperty = DependencyProperty.Register(
            nameof(SharedSpan),
            typeof(int),
            typeof(MainWindow),
            new PropertyMetadata(1));

        /// <inheritdoc />
        protected override void OnClosing(CancelEventArgs e)
        {
            // Called on every close attempt, including ones a dialog later cancels.
            _usageTimeService.ShowMessage();
            // While the toolbox is busy, the work-in-progress confirmation replaces the normal
            // closing path.
            if (_mainWindowViewModel.ToolboxCurrentlyBusy)
            {
                OnClosingInternal(this, e);

                return;
            }

            base.OnClosing(e);
            // A Closing handler may have cancelled; subscriptions are disposed only when the
            // window really closes.
            if (e.Cancel)
                return;

            _lightboxOpeningSubscription?.Dispose();
            _lightboxClosingSubscription?.Dispose();
            _subscriptions.Dispose();
        }

        /// <inheritdoc />
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            //if the key pressed is the TAB key, and it also has a source
            if (e.Key != Key.Tab)
                return;

            // Tab events from sources that are not ContentControls keep their default focus
            // behaviour.
            ContentControl keyEventSource = e.Source as ContentControl;
            if (keyEventSource == null)
                return;

            //and that source's wpf content is a Panel
            if (keyEventSource.Content is OptionsPanelViewModel)
            {
                //prevent default behaviour of tabbing away (its mostly contained within the panel anyway)
                e.Handled = true;
            }
        }

        /// <inheritdoc />
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            // Typing in a text box or in the markdown viewer, or any key while a lightbox is open,
            // is not treated as a shortcut. Otherwise Handled reports whether the keyboard service
            // consumed the combination.
            if (!(e.OriginalSource is TextBox) && !(e.OriginalSource is MarkdownScrollViewer) && !_isLightboxOpen)
            {
                var keyCombination = KeyExtractor.GetKeyCombination(e);
                e.Handled = _keyboardService.HandleKeySequence(keyCombination);
            }
        }

        /// <inheritdoc />
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is TextBox))
            {
                // Focus moves to the next element only when no owned PopupWindow is visible, so an
                // open popup keeps its focus.
                if (OwnedWindows.ToWindowList().Any(x => x is PopupWindow && x.IsVisible) == false)
                {
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }

            // Set after the focus step, so a click while a lightbox is open still moves focus but
            // is reported handled.
            e.Handled = _isLightboxOpen;

            base.OnMouseLeftButtonUp(e);
        }

        /// <inheritdoc />
        protected override void OnPreviewDrop(DragEventArgs e)
        {
            // Only the first path is opened: dropping three files executes the command with
            // files[0] alone.
            if (e.Data.GetDataPresent(DataFormats.FileDrop) 
                && e.Data.GetData(DataFormats.FileDrop) is string[] files 
                && files.Length > 0)
            {
                _mainWindowViewModel.OpenFileCommand.Execute(files[0]);
                e.Handled = true;
            }

            base.OnPreviewDrop(e);
        }

        private void UpdateColumns(PanelPosition panelPosition)
        {
            // TopBottom gives Auto then Star; any other position swaps them to Star then Auto.
            FirstColumnWidth = panelPosition == PanelPosition.TopBottom
                ? new GridLength(1, GridUnitType.Auto)
                : new GridLength(1, GridUnitType.Star);
            SecondColumnWidth = panelPosition == PanelPosition.TopBottom
                ? new GridLength(1, GridUnitType.Star)
                : new GridLength(1, GridUnitType.Auto);
            // The column indices also depend on PanelsPosition, so they are recomputed here as
            // well as on their own change.
            OnOptionsPanelOverGraphChangedInternal(_mainWindowViewModel.OptionsPanelOverGraph);
        }
        private void OnOptionsPanelOverGraphChangedInternal(PanelBehaviour panelBehaviour)
        {
            bool isOverGraph = panelBehaviour == PanelBehaviour.OverGraph;
            // Example: side-by-side and not over the graph gives panel 1 and viewport 0. TopBottom
            // gives panel 0 and viewport 1. Over the graph gives both 0 with span 2, so they
            // overlap across both columns.
            OptionsPanelColumn = isOverGraph || _mainWindowViewModel.PanelsPosition == PanelPosition.TopBottom ? 0 : 1;
            ViewportColumn = isOverGraph || _mainWindowViewModel.PanelsPosition != PanelPosition.TopBottom ? 0 : 1;
            SharedSpan = isOverGraph ? 2 : 1;
        }

        private void OnClosingInternal(object sender, CancelEventArgs e)
        {
            // This path always takes the work-in-progress dialog by passing forceExit true.
            OnClosingInternal(e, true);
        }

        private void OnClosingRegionsClearWarning(object sender, CancelEventArgs e)
        {
            // The unsaved-data confirmation is shown only when the named feature check passes.
            if (AppFeatures.FeatureSupported(AppFeatures.DataWillBeLostWarningFeatureName, false))
            {
                //Warn the user that data will be lost
                OnClosingInternal(e);
            }
        }

        private void OnClosingInternal(CancelEventArgs e, bool forceExit = false)
        {
            // Already confirmed: leave e.Cancel as it is so the pending Close completes.
            if (_shouldExit)
                return;

            if (forceExit)
            {
                // _shouldExit is false here, so the close is cancelled until the user answers yes.
                e.Cancel = _shouldExit == false;

                //and ask if they're sure they want to close while work is in progress
                ShowAreYouSureYouWantToCloseInProgressDialog(
                    () =>
                    {
                        _shouldExit = true;
                        TryClose();
                    });
                return;
            }

            // Same cancel-then-confirm pattern, but with the unsaved-files dialog.
            e.Cancel = _shouldExit == false;

            //and ask if they're sure they want to close (to check for unsaved files)
            ShowAreYouSureYouWantToCloseDialog(
                () =>
                {
                    _shouldExit = true;
                    TryClose();
                });
        }

        //Kick off the process of closing down the application
        private void TryClose()
        {
            // Deferring to ApplicationIdle lets the current closing handler and dialog callback
            // unwind before Close runs again, instead of re-entering Close from within them.
            Dispatcher.BeginInvoke(new Action(Close), DispatcherPriority.ApplicationIdle);
        }

        /// Confirm exit dialog with 'do not show again' option
        private void ShowAreYouSureYouWantToCloseDialog(Action onYesCallback)
        {
            // This dialog offers the do-not-display-again choice; the in-progress one below hides
            // it.
            _messageService.ShowConfirmation(UiText.Get(UiTextLabels.ExitUnsavedFiles), UiText.Get(UiTextLabels.ExitAreYouSure), DoNotDisplayAgainOption.Show, onYesCallback, null, null);
        }

        /// Save work-in progress dialog with 'do not show again' option
        private void ShowAreYouSureYouWantToCloseInProgressDialog(Action onYesCallback)
        {
            _messageService.ShowConfirmation(UiText.Get(UiTextLabels.ExitSaveInProgressTitle), UiText.Get(UiTextLabels.ExitSaveInProgressText), DoNotDisplayAgainOption.Hide, onYesCallback, null, null);
        }

        private void OnLightboxOpeningEvent(LightboxOpeningEvent lightboxOpeningEvent)
        {
            _isLightboxOpen = true;
            // The flag changes at once so key and click handling react immediately; the overlay
            // visibility is queued onto the window's dispatcher.
            Dispatcher.BeginInvoke(new Action(() => MainWindowDialogView.Visibility = Visibility.Visible));
        }
        private void OnLightboxClosingEvent(LightboxClosingEvent lightboxClosingEvent)
        {
            _isLightboxOpen = false;
            // Mirrors the opening handler: shortcuts resume immediately and the overlay is
            // collapsed on the dispatcher.
            Dispatcher.BeginInvoke(new Action(() => MainWindowDialogView.Visibility = Visibility.Collapsed));
        }
        private void OnEnterModal(object? sender, EventArgs e)
        {
            AllowDrop = false;
        }

        private void OnLeaveModal(object? sender, EventArgs e)
        {
            // Restores drops when the modal state ends. Nothing here tracks nesting, so the first
            // leave re-enables drops.
            AllowDrop = true;
        } 

    }

    internal sealed partial class MainWindowLightboxView : ContentControl
    {
        /// <summary>
        /// Only loads the lightbox view's XAML; it has no logic of its own.
        /// </summary>
        public MainWindowLightboxView()
        {
            this.InitializeComponent();
        }
    }
}
