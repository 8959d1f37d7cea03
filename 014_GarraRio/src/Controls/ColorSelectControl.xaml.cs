/*
 * Implements a WPF colour picker that opens a popup grid of preset and channel colour buttons,
 * plus a Windows Forms colour dialog, and writes the chosen colour to its Colour dependency
 * property. Colour must be two-way bound, so setting Colour here also updates the view model. A
 * left-button press on the control opens the popup through the popup service and snapshots the
 * current colour. A pick or Enter keeps the new colour, and Escape restores the snapshot. On load
 * and on view-model swaps, the control resolves the bound source property by reflection and
 * recomputes IsCustomSelected. _popupWindow holds the single open popup and is null whenever none
 * is open.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Converters;
using JetBrains.Annotations;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Helpers;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Helpers.PopupService;

namespace GarraRio.Wpf.Controls
{
    internal sealed partial class ColorSelectControl
    {
        #region Fields and Properties

        private ViewModelBase _viewModel;

        private string _propertyName;
        private PopupWindow _popupWindow;
        /// <summary>
        /// Resolved once per type from the IoC container using a keyed lookup.
        /// </summary>
        private static readonly IPopupService PopupService =
            VelbebexIoC.Default.Resolve<IPopupService>(StringTable.GetString(58024));
        /// <summary>
        /// Colour that Escape restores; refreshed when the popup opens, on apply, and when one view
        /// model replaces another.
        /// </summary>
        private Color _lastColour;
        /// <summary>
        /// Color-typed property on the view model named by the binding's resolved source property;
        /// null until OnLoaded resolves it or if no such property exists.
        /// </summary>
        private PropertyInfo _propertyInfo;
        /// <summary>
        /// Created on the first custom click and reused afterwards.
        /// </summary>
        private System.Windows.Forms.ColorDialog? _colorDialog;

        public static readonly DependencyProperty ColourProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ColorSelectControl>(p => p.Colour),
            typeof (Color), typeof (ColorSelectControl));

        public Color Colour
        {
            get => (Color) GetValue(ColourProperty);
            set => SetValue(ColourProperty, value);
        }

        /// <summary>
        /// IsCustomSelected Property
        /// </summary>
        public static readonly DependencyProperty IsCustomSelectedProperty = DependencyProperty.Register(
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ColorSelectControl>(p => p.IsCustomSelected),
            typeof (bool), typeof (ColorSelectControl), new PropertyMetadata(false));

        public bool IsCustomSelected
        {
            get => (bool) GetValue(IsCustomSelectedProperty);
            set => SetValue(IsCustomSelectedProperty, value);
        }

        /// <summary>
        /// Filled once in the constructor; SetIsCustom compares Colour against these entries and
        /// the channel entries.
        /// </summary>
        private readonly ObservableCollection<Color> _localColorButtons;

        private readonly ObservableCollection<Color> _localChannelColorButtons;

        /// <summary>
        /// Disposed when one view model replaces another and cleared on unload.
        /// </summary>
        private readonly CompositeDisposable _subscriptions = [];

        #endregion Fields and Properties

        #region Constructor(s)

        public ColorSelectControl()
        {
            InitializeComponent();

            Unloaded += OnUnloaded;

            _localChannelColorButtons =
                [.. ColorsHelper.CreateChannelColorButtons()];
            _localColorButtons = [.. ColorsHelper.CreateColorButtons()];

            DataContextChanged += OnDataContextChanged;

            Loaded += OnLoaded;
        }

        #endregion Constructor(s)

        #region Public Methods and Operators

        /// <summary>
        ///     Shows the popup and returns true if it was opened.
        /// </summary>
        /// <returns></returns>
        public bool TogglePopup()
        {
            return ShowPopUpInternal();
        }

        #endregion Public Methods and Operators
        #region Event Handling

        /// <summary>
        /// Shows the popup and returns true if it was opened.
        /// </summary>
        /// <returns></returns>
        private bool ShowPopUpInternal()
        {
            // Only one popup at a time; a second request returns false, so the mouse event stays
            // unhandled.
            if (_popupWindow is not null)
            {
                return false;
            }

            // Shows ColourGrid popped out without a title bar, with the popup's top placed against
            // the bottom-left outside of this control. The cast yields null if the service returns
            // another window type.
            _popupWindow =
            (
                PopupService.ShowPopupWindow(ColourGrid, new PopupPropertySettings
                {
                    HasTitleBar = false,
                    CanPopOut = false,
                    ShowInitiallyAsPoppedOut = true,
                    Positions = new List<IPopupPosition>
                    {
                        new PopupPosition(
                            new PopupParent(this), 0)
                        {
                            ParentRelation = PopupRelation.BottomOutsideLeft,
                            ChildRelation = PopupRelation.Top
                        }
                    }
                }) as PopupWindow
            );

            if (_popupWindow is null)
            {
                return false;
            }

            // Snapshot taken before any pick so Escape can restore it.
            _lastColour = Colour;

            // Pass through the view model.
            _popupWindow.DataContext = DataContext;
            // Losing activation closes the popup, and KeyDown handles Enter and Escape.
            _popupWindow.Deactivated += OnPopupDeactivated;
            _popupWindow.KeyDown += OnKeyDown;
            return true;
        }

        /// <summary>
        /// Shared teardown for deactivation, apply, cancel and unload. The null guard makes
        /// repeated calls harmless, and clearing the field lets the next click open a new popup.
        /// </summary>
        private void OnPopupDeactivated(object? sender, EventArgs e)
        {
            if (_popupWindow is null)
            {
                return;
            }

            _popupWindow.Deactivated -= OnPopupDeactivated;
            _popupWindow.KeyDown -= OnKeyDown;

            if (!_popupWindow.IsClosed)
            {
                PopupService.PopDown(_popupWindow);
            }

            _popupWindow = null;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = e.NewValue as ViewModelBase;

            // The first assignment, or a change to or from a non-ViewModelBase context, only
            // stores the reference; only a swap between two view models does the full refresh
            // below.
            if (_viewModel is null || viewModel is null)
            {
                _viewModel = viewModel;
                return;
            }

            _subscriptions.Dispose();

            _viewModel = viewModel;

            // Run first so that, when the binding is already resolved, _propertyInfo matches the
            // new view model's type before it is read.
            OnLoaded(null, null);

            // Falls back to Color.Empty when no matching property was found.
            _lastColour = _propertyInfo is null ? Color.Empty : (Color) _propertyInfo.GetValue(_viewModel);

            SetIsCustom();
        }

        /// <summary>
        /// The load event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The parameters.</param>
        private void OnLoaded(object sender, RoutedEventArgs? e)
        {
            var self = this;

            // Check we have a view model.
            if (_viewModel == null || _viewModel.IsDisposed)
            {
                return;
            }

            // Acquire the binding.
            var binding = BindingOperations.GetBinding(this, ColourProperty);
            // The mode must be set explicitly to TwoWay; a binding left at Default is rejected as
            // well, because ColourProperty is registered without two-way-by-default metadata.
            if (binding is null || binding.Mode != BindingMode.TwoWay)
            {
                throw new ArgumentException("The's control's bind must be switch to Two-Way binding for this control to function correctly.");
            }

            // Get the property name - kinda convoluted…               
            var expression = BindingOperations.GetBindingExpression(self, ColourProperty);
            // If the source is not resolved yet, calls itself again through Dispatcher.Invoke at
            // Input priority and returns.
            if (expression is null || expression.ResolvedSource is null)
            {
                self.Dispatcher?.Invoke(() => OnLoaded(sender, e), DispatcherPriority.Input);
                return;
            }

            _propertyName = expression.ResolvedSourcePropertyName;
            // Looked up by name with a Color return type; a mismatch leaves _propertyInfo null.
            _propertyInfo = _viewModel.GetType().GetProperty(_propertyName, typeof (Color));

            SetIsCustom();
        }

        private void SetIsCustom()
        {
            // True only when Colour equals no preset and no channel entry; for example, a colour
            // taken from the custom dialog that matches a preset still counts as not custom.
            IsCustomSelected = !LocalColorButtons.Any(IsEqual) && !LocalChannelColorButtons.Any(IsChannelEqual);
        }

        /// <summary>
        /// Handles the <see cref="E:Unloaded"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Closes any open popup so it does not outlive the control.
            OnPopupDeactivated(sender, e);
            _subscriptions?.Clear();
        }

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the press handled only when a popup actually opened.
            e.Handled = ShowPopUpInternal();
        }

        private void CustomButton_OnClick(object sender, RoutedEventArgs e)
        {
            // FullOpen shows the custom-colour panel expanded.
            _colorDialog ??= new System.Windows.Forms.ColorDialog
            {
                FullOpen = true,
            };

            // Seeds the dialog with the current colour as an OLE colour value, which carries no
            // alpha.
            _colorDialog.CustomColors =
            [
                System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(Colour.ToArgb()))
            ];

            // The modal dialog takes focus and would deactivate the popup and close it, so that
            // handler is detached while the dialog is shown.
            _popupWindow.Deactivated -= OnPopupDeactivated;
            try
            {
                if (_colorDialog.ShowDialog() is System.Windows.Forms.DialogResult.OK)
                {
                    var newColour = _colorDialog.Color;
                    // Converts the Windows Forms colour through its ARGB integer into the
                    // control's Color type.
                    var newColor = Color.FromArgb(newColour.ToArgb());
                    Colour = newColor;
                    SetIsCustom();
                    // Apply closes the popup and nulls the field, so the finally block then skips
                    // re-attaching.
                    OnApplyButtonClick(sender, e);
                }
            }
            finally
            {
                if (_popupWindow is not null)
                {
                    _popupWindow.Deactivated += OnPopupDeactivated;
                }
            }

        }

        /// <summary>
        /// Handles the <see cref="E:PreviewKeyDown"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;
            switch (key)
            {
                // Enter keeps the current colour and Escape reverts it; other keys are ignored and
                // left unhandled.
                case Key.Enter:
                    OnApplyButtonClick(sender, e);
                    break;
                case Key.Escape:
                    OnColourCancelButtonClick(sender, e);
                    break;
            }
        }

        public ObservableCollection<Color> LocalColorButtons => _localColorButtons;

        public ObservableCollection<Color> LocalChannelColorButtons => _localChannelColorButtons;

        /// <summary>
        /// On colour click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        [UsedImplicitly]
        private void OnColourClick(object sender, RoutedEventArgs e)
        {
            var selectedButton = sender as SelectedButton;
            // Ignores senders that are not SelectedButton or have no Tag; otherwise the Tag must
            // hold a Color.
            if (selectedButton is null || selectedButton.Tag is null)
            {
                return;
            }

            var color = (Color) selectedButton.Tag;
            Colour = color;
            // A preset pick is never custom, so no search is needed.
            IsCustomSelected = false;
            OnApplyButtonClick(sender, e);
        }

        private void OnColourCancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Through the two-way binding, this also writes the snapshot back to the view model.
            Colour = _lastColour;
            OnPopupDeactivated(sender, e);
        }

        private void OnApplyButtonClick(object sender, RoutedEventArgs e)
        {
            // The applied colour becomes the new restore point before the popup closes.
            _lastColour = Colour;
            OnPopupDeactivated(sender, e);
        }

        private bool IsEqual(Color color)
        {
            // Predicate that SetIsCustom runs over LocalColorButtons.
            return color.Equals(Colour);
        }

        private bool IsChannelEqual(Color color)
        {
            // Predicate that SetIsCustom runs over LocalChannelColorButtons, using the same
            // equality.
            return color.Equals(Colour);
        }

        #endregion Event Handling
    }
}
