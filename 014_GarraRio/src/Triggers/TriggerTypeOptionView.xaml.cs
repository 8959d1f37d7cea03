namespace GarraRio.Wpf.Triggers {
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.ViewModels.Triggers;
    using Velbebex.Services.PopupService;
    using GarraRio.Wpf.Helpers.PopupService;
    using System;
    using System.Collections.Generic;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    
    /// <summary>
    /// TriggerTypeOptionView
    /// </summary>
    internal sealed partial class TriggerTypeOptionView : System.Windows.Controls.Grid {
        
        /// <summary>
        /// The popup window
        /// </summary>
        private GarraRio.Wpf.Helpers.PopupService.PopupWindow? popupWindow;
        
        /// <summary>
        /// The view model
        /// </summary>
        private TriggerTypeOptionViewModel? viewModel;
        
        /// <summary>
        /// The popup service
        /// </summary>
        private static readonly IPopupService popupService = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IPopupService>(global::Converters.StringTable.GetString(18481));

        /// <summary>
        /// The synchronizer
        /// </summary>
        private static readonly Velbebex.MVVM.Interfaces.ISynchronizer sync = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>(global::Converters.StringTable.GetString(18481));
        
        /// <summary>
        /// The subscription disposables
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable Disposables = new System.Reactive.Disposables.CompositeDisposable();

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerTypeOptionView"/> class.
        /// </summary>
        public TriggerTypeOptionView() {
            // Unload closes the popup and drops the subscriptions. Load subscribes again if a view
            // model is still set.
            this.InitializeComponent();
            this.Unloaded += this.OnUnloaded;
            this.Loaded += this.OnLoaded;
            this.DataContextChanged += this.OnDataContextChanged;
        }
        
        /// <summary>
        /// Called when [data context changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnDataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
            // A null context is ignored and the previous view model stays in use.
            if (e.NewValue is null) {
                return;
            }

            // A non-null DataContext must be a TriggerTypeOptionViewModel, because the direct cast
            // throws for any other type.
            this.viewModel = (TriggerTypeOptionViewModel)e.NewValue;
            this.SubscribeToViewModel();
        }

        /// <summary>
        /// Subscribes to the view model property changes.
        /// </summary>
        private void SubscribeToViewModel() {
            // Passes empty property names, meaning all properties changed, plus one named
            // property. Handling is moved to the main scheduler because it opens and closes
            // windows.
            this.Disposables.Add(this.viewModel!.WhenPropertyChanged
                .Where(x => string.IsNullOrEmpty(x) || x == global::Converters.StringTable.GetString(18762))
                .ObserveOn(TriggerTypeOptionView.sync.MainScheduler)
                .Subscribe(x => this.OnIsPopupVisibleChanged(this.viewModel.IsOptionsVisible)));
        }

        /// <summary>
        /// Called when the view is loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e) {
            // Disposables is empty only after an unload's Clear, so a reload subscribes again
            // exactly once.
            if (this.viewModel is not null && this.Disposables.Count == 0) {
                this.SubscribeToViewModel();
            }
        }
        
        /// <summary>
        /// Called when [is popup visible changed].
        /// </summary>
        /// <param name="isPopupVisible">if set to <c>true</c> [is popup visible].</param>
        private void OnIsPopupVisibleChanged(bool isPopupVisible) {
            // False closes any open popup, and true opens one unless it is already open.
            if (isPopupVisible == false) {
                this.OnPopupWindowClosed(null, EventArgs.Empty);
                return;
            }

            this.ShowPopup();
        }
        
        /// <summary>
        /// Called when the view is unloaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e) {
            this.OnPopupWindowClosed(sender, e);
            // Clear disposes every subscription and empties the set, which is what OnLoaded
            // checks.
            this.Disposables.Clear();
        }
        
        /// <summary>
        /// Shows the popup.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the options pop up was shown
        /// </returns>
        private bool ShowPopup() {
            // Already open: no second popup, and false is returned.
            if (this.popupWindow is not null) {
                return false;
            }

            // Shown popped out without a title bar, with the popup's top-right corner at the
            // anchor button's bottom-right.
            this.popupWindow = TriggerTypeOptionView.popupService.ShowPopupWindow(this.PopupContent, new global::Converters.PopupPropertySettings() { HasTitleBar = false, CanPopOut = false, ShowInitiallyAsPoppedOut = true, Positions = new List<IPopupPosition> { new PopupPosition(new PopupParent(this.anchorButton), 0) { ParentRelation = PopupRelation.BottomRight, ChildRelation = PopupRelation.TopRight} } }) as PopupWindow;
            if (this.popupWindow is null) {
                return false;
            }

            this.popupWindow.DataContext = this.DataContext;
            this.popupWindow.KeyDown += this.OnKeyDown;
            this.popupWindow.Deactivated += this.OnPopupWindowClosed;

            return true;
        }
        
        /// <summary>
        /// Called when [key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs" /> instance containing the event data.</param>
        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
            // Escape and Enter both close the popup, and other keys pass through.
            switch (e.Key) {
                case Key.Escape:
                case Key.Enter:
                    this.OnPopupWindowClosed(sender, e);
                    break;
            }
        }
        
        /// <summary>
        /// Called when [popup window closed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnPopupWindowClosed(object? sender, EventArgs e) {
            if (this.popupWindow is null) {
                return;
            }

            // Handlers come off before the view model is changed and before PopDown, so those
            // steps do not call back into this handler.
            this.popupWindow.Deactivated -= this.OnPopupWindowClosed;
            this.popupWindow.KeyDown -= this.OnKeyDown;
            // Keeps IsOptionsVisible in step when the popup closes by key, deactivation or unload.
            this.viewModel.IsOptionsVisible = false;

            if (this.popupWindow.IsClosed == false) {
                TriggerTypeOptionView.popupService.PopDown(this.popupWindow);
            }

            // Cleared last, so later calls return early and ShowPopup can open a fresh popup.
            this.popupWindow = null;
        }
    }
}
