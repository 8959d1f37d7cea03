/*
 * A WPF content control that hosts one element, which can be shown inline or popped out into its
 * own window. Settings come from dependency properties and plain properties. On each data context
 * change they are copied into a PopupPropertySettings, and a new PopupWindowManager is built
 * around that copy. Clicks, close requests, position updates and the pop-in/pop-out button
 * handlers are then passed on to that manager. An element assigned to ContainerControl is moved
 * under PopupContent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.PopupService;
using Velbebex.Common.Types.Drawing;
using System.Linq.Expressions;
using System.Windows.Input;
using Velbebex.Common.Types;
using Converters;
using Size = Velbebex.Common.Types.Drawing.Size;

using GarraRio.Wpf.Helpers;

namespace GarraRio.Wpf.Helpers.PopupService
{
	[DefaultProperty(nameof(ContainerControl))]
	[ContentProperty(nameof(ContainerControl))]		
	internal sealed partial class PopupWindowContainer : ContentControl
	{
		/// <summary>
		/// Stays null until the first DataContextChanged, then is replaced on every later change.
		/// AssignCloseCommand, ParentClose, PopOutClick and PopInClick dereference it with `!`, so
		/// they need that event to have fired first.
		/// </summary>
		private PopupWindowManager? _popupWindowManager;

		public PopupWindowContainer()
		{
			this.InitializeComponent();
			// The manager is built from this event rather than in the constructor, so it reads
			// property values assigned after construction.
			this.DataContextChanged += this.HandleDataContextChanged;
			// On unload the popup is closed through the manager, but only when HideOnUnload is
			// true.
			this.Unloaded += this.HandleParentUnloaded;
		}

		public static readonly DependencyProperty PopupIdentifierProperty = DependencyProperty.Register("PopupIdentifier", typeof(PopupIdentifiers), typeof(PopupWindowContainer));

		public PopupIdentifiers PopupIdentifier
		{
			set => this.SetValue(PopupWindowContainer.PopupIdentifierProperty, value);
			get => (PopupIdentifiers) this.GetValue(PopupWindowContainer.PopupIdentifierProperty);
		}

		/// <summary>
		/// Defaults to true and is passed to the manager unchanged.
		/// </summary>
		public static readonly DependencyProperty ActivateWhenShowingProperty = DependencyProperty.Register("ActivateWhenShowing", typeof(bool), typeof(PopupWindowContainer), new UIPropertyMetadata(true));

		public bool ActivateWhenShowing
		{
			set => this.SetValue(PopupWindowContainer.ActivateWhenShowingProperty, value);
			get => (bool) this.GetValue(PopupWindowContainer.ActivateWhenShowingProperty);
		}

		/// <summary>
		/// The registered name is taken from the lambda, so it follows the property if the property
		/// is renamed.
		/// </summary>
		public static readonly DependencyProperty PopupWindowBorderBrushProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindowContainer>(x => x.PopupWindowBorderBrush), typeof(Brush), typeof(PopupWindowContainer), null);
		public Brush PopupWindowBorderBrush
		{
			set => this.SetValue(PopupWindowContainer.PopupWindowBorderBrushProperty, value);
			get => (Brush) this.GetValue(PopupWindowContainer.PopupWindowBorderBrushProperty);
		}

		void HandleDataContextChanged(object? sender, DependencyPropertyChangedEventArgs eventArgs)
		{
			// Copies the current values at this moment; later changes to these properties reach
			// the manager only when the data context changes again. The alignment maps Right to
			// Right and every other value, including Center and Stretch, to Left.
			var args = new PopupPropertySettings
					   {
					       Positions = this.Positions,
					       Title = this.PopupTitle,
					       TitleIsResourceId = this.TitleIsResourceId,
					       PropertyChangedCallback = this.PopoutAction,
					       CanResize = this.CanResize,
						   CanClose = this.CanClose,
						   CanPopOut = this.CanPopOut,
						   UseParentWidth = this.UseParentWidth,
						   OffsetFromParent = this.OffsetFromParent,
						   InitialSize = this.InitialSize,
						   ShowInitiallyAsPoppedOut = this.ShowInitiallyAsPoppedOut,
						   PopoutButtonHorizontalAlignment = this.PopoutButtonHorizontalAlignment == HorizontalAlignment.Right
						                                        ? PopoutButtonHorizontalAlignmentEnum.Right
						                                        : PopoutButtonHorizontalAlignmentEnum.Left,
						   CanMaximize = this.CanMaximize,
						   CanMinimize = this.CanMinimize,
						   MinimumHeight = this.MinHeight,
						   MinimumWidth = this.MinWidth,
						   PopupIdentifiers = this.PopupIdentifier,
						   ActivateWhenShowing = this.ActivateWhenShowing,
						   AreYouSure = this.AreYouSure,
						   AreYouSureResourceId = this.AreYouSureResourceId,
						   AreYouSureDisplayAgain = this.AreYouSureDisplayAgain,
						   CloseCommand = this.CloseCommand,
						   ReduceWidthToFitScreen = this.ReduceWidthToFitScreen,
						   ReduceHeightToFitScreen = this.ReduceHeightToFitScreen,
						   KeepWindowRightAligned = this.KeepWindowRightAligned
					   };

			// The lambdas defer the lookup of the three elements, so the manager fetches them
			// whenever it needs them instead of holding references taken now.
			this._popupWindowManager = new PopupWindowManager(
			                                  args, 
			                                  () => this.PopupContainer, 
			                                  () => this.PopInButton, 
			                                  () => this.PopOutButton);

		}

		public bool CanMaximize { get; set; } = false;
		public bool CanMinimize { get; set; } = false;

		public Size? InitialSize { get; set; }

		public bool CanResize { get; set; } = false;
		public bool CanClose { get; set; } = true;
		public bool CanPopOut { get; set; } = true;
		public bool UseParentWidth { get; set; } = false;
		public int OffsetFromParent { get; set; } = 0;
		public bool ShowInitiallyAsPoppedOut { get; set; } = false;
		public bool KeepWindowRightAligned { get; set; } = false;

		public bool AreYouSure { get; set; } = false;
		public string AreYouSureResourceId { get; set; } = string.Empty;
		public bool AreYouSureDisplayAgain { get; set; } = false;
		public bool ReduceWidthToFitScreen { get; set; } = false;
		public bool ReduceHeightToFitScreen { get; set; } = false;
		public ICommand? CloseCommand { get; set; } = null;
		/// <summary>
		/// No default callback is supplied, so callers are expected to set this before the manager
		/// is built; it is handed over as PropertyChangedCallback.
		/// </summary>
		public Action<PopupWindow,DependencyProperty> PopoutAction { get; set; } = null!;

		public static readonly DependencyProperty ContainerControlProperty =
			DependencyProperty.Register(
										ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindowContainer>(x => x.ContainerControl),
										typeof(UIElement),
										typeof(PopupWindowContainer),
										new PropertyMetadata(HandleControlChanged));

		/// <summary>
		/// Runs only for a non-null new value; setting the property to null leaves the previously
		/// attached element where it is.
		/// </summary>
		static void HandleControlChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs a)
		{
			if (a.NewValue != null)
			{
				// Detaching comes first because a WPF element can have only one logical parent, so
				// it has to leave its old parent before AttachToParent adds it under PopupContent.
				// If the changed object is not a PopupWindowContainer, null is passed as the new
				// parent.
				WpfPopupService.DetachFromParent(a.NewValue as FrameworkElement);
				WpfPopupService.AttachToParent((dependencyObject as PopupWindowContainer)?.PopupContent, a.NewValue as FrameworkElement);
			}
		}

		public UIElement ContainerControl
		{
			set => this.SetValue(PopupWindowContainer.ContainerControlProperty, value);
			get => (UIElement) this.GetValue(PopupWindowContainer.ContainerControlProperty);
		}

		public static readonly DependencyProperty PopupTitleProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindowContainer>(x => x.PopupTitle), typeof(string), typeof(PopupWindowContainer), new PropertyMetadata(null));
		public string PopupTitle
		{
			set => this.SetValue(PopupWindowContainer.PopupTitleProperty, value);
			get => (string) this.GetValue(PopupWindowContainer.PopupTitleProperty);
		}

		public static readonly DependencyProperty TitleIsResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindowContainer>(x => x.TitleIsResourceId), typeof(bool), typeof(PopupWindowContainer), new PropertyMetadata(false));
		public bool TitleIsResourceId
		{
			set => this.SetValue(PopupWindowContainer.TitleIsResourceIdProperty, value);
			get => (bool) this.GetValue(PopupWindowContainer.TitleIsResourceIdProperty);
		}

		public static readonly DependencyProperty PopoutButtonHorizontalAlignmentProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindowContainer>(x => x.PopoutButtonHorizontalAlignment), typeof(HorizontalAlignment), typeof(PopupWindowContainer), new PropertyMetadata(HorizontalAlignment.Left));
		public HorizontalAlignment PopoutButtonHorizontalAlignment
		{
			set => this.SetValue(PopupWindowContainer.PopoutButtonHorizontalAlignmentProperty, value);
			get => (HorizontalAlignment) this.GetValue(PopupWindowContainer.PopoutButtonHorizontalAlignmentProperty);
		}

		public static readonly DependencyProperty HideOnUnloadProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<PopupWindowContainer>(x => x.HideOnUnload), typeof(bool), typeof(PopupWindowContainer), new PropertyMetadata(true));
		public bool HideOnUnload
		{
			set => this.SetValue(PopupWindowContainer.HideOnUnloadProperty, value);
			get => (bool) this.GetValue(PopupWindowContainer.HideOnUnloadProperty);
		}

		/// <summary>
		/// Starts as an empty list. It is read when the manager is built and again by
		/// UpdatePositions.
		/// </summary>
		public List<IPopupPosition> Positions { get; set; } = [];
		

		/// <summary>
		/// Defaults to closing on unload because HideOnUnload is registered with a default of true.
		/// If the data context never changed, there is no manager and nothing happens.
		/// </summary>
		private void HandleParentUnloaded(object sender, RoutedEventArgs e)
		{
			if (this.HideOnUnload)
			{
				var popupWindowManager = this._popupWindowManager;
				if (popupWindowManager == null) return;

				popupWindowManager.CloseClick();
			}
		}

		/// <summary>
		/// Pushes the current Positions to the manager; does nothing if no manager exists yet.
		/// </summary>
		public void UpdatePositions()
		{
			this._popupWindowManager?.UpdatePosition(this.Positions);
		}

		public void AssignCloseCommand(ICommand command)
		{
			this._popupWindowManager!.SetCloseCommand(command);
		}

		/// <summary>
		/// The mouse event is marked handled even when there is no manager, so it stops routing in
		/// either case. Passing null skips that step.
		/// </summary>
		public void HandleParentClick(MouseButtonEventArgs? e)
		{
			this._popupWindowManager?.ParentClick();
			if (e != null) e.Handled = true;
		}

		/// <summary>
		/// Uses the same CloseClick path as an unload with HideOnUnload set.
		/// </summary>
		public void ParentClose()
		{
			this._popupWindowManager!.CloseClick();
		}

		/// <summary>
		/// Forwards the pop-out button to the manager, which must already exist.
		/// </summary>
		private void PopOutClick(object sender, RoutedEventArgs e)
		{ 
			this._popupWindowManager!.PopOutClick();
		}
		
		/// <summary>
		/// Forwards the pop-in button to the manager, which must already exist.
		/// </summary>
		private void PopInClick(object sender, RoutedEventArgs e)
		{
			this._popupWindowManager!.PopInClick();
		}
	}
}
