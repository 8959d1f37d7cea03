/*
 * Code-behind for a control whose button opens a popup for adding a filter. A mouse press opens it
 * through the resolved popup service, gives it this control's DataContext and sets PopupOpen. The
 * popup's Deactivated event takes it down and clears the PopUpWindow field, so a non-null field
 * marks an open popup. Pressing Enter runs the view model's Add command when it can execute, then
 * closes the popup.
 */
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using Converters;
using GarraRio.Wpf.Helpers.PopupService;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter
{
	/// <summary>
	/// Interaction logic for SerialDecodingFilterAddView.xaml
	/// </summary>
	sealed internal partial class SerialDecodingFilterAddView : TableControlBase
	{
		public SerialDecodingFilterAddView()
		{
			InitializeComponent();
		}

		public bool PopupOpen
		{
			get => (bool)GetValue(PopupOpenProperty);
			set => SetValue(PopupOpenProperty, value);
		}

		public static readonly DependencyProperty PopupOpenProperty = DependencyProperty.Register(
			((Expression<Func<SerialDecodingFilterAddView, object>>)((SerialDecodingFilterAddView ctrl) => ctrl.PopupOpen)).GetPropertyNameFromTypedExpression<SerialDecodingFilterAddView>(), typeof(bool), typeof(SerialDecodingFilterAddView));

		void OnCancel(object sender, RoutedEventArgs e)
		{
			PopUpWindow.Close();
		}

		void OnButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Handled is set only when a new popup actually opened, so a press while one is
			// already open keeps routing to the button.
			e.Handled = ShowPopupWindow();
		}

		static readonly IPopupService popupService = VelbebexIoC.Default.Resolve<IPopupService>("Popup");

		PopupWindow PopUpWindow;

		bool ShowPopupWindow()
		{
			// A press while the popup is open does nothing, so each control has at most one popup.
			if (PopUpWindow != null) return false;

			PopUpWindow = popupService.ShowPopupWindow(AnchorBorder, new PopupPropertySettings
			{
				Positions = new List<IPopupPosition>
				{
					new Velbebex.Services.PopupService.PopupPosition(new PopupParent(this), 0)
				{
					ParentRelation = PopupRelation.TopRightCorner,
					ChildRelation = PopupRelation.TopLeftCorner
				}
				},
				HasTitleBar = false,
				CanPopOut = false,
			}) as PopupWindow;
			// If the service returns something other than a PopupWindow, the field stays null and
			// the press is left unhandled.
			if (PopUpWindow == null) return false;

			PopUpWindow.DataContext = DataContext;
			// This handler unsubscribes itself and nulls the field, which must happen before a
			// later press can open a new popup.
			PopUpWindow.Deactivated += PopupWindow_Deactivated;
			PopupOpen = true;

			return true;
		}

		void PopupWindow_Deactivated(object sender, EventArgs e)
		{
			if (PopUpWindow == null) return;

			PopUpWindow.Deactivated -= PopupWindow_Deactivated;
			// PopDown is skipped when the window has already been closed, for example by Cancel or
			// Enter.
			if (!PopUpWindow.IsClosed) popupService.PopDown(PopUpWindow);

			PopupOpen = false;
			PopUpWindow = null;
		}

		private void FilterAddView_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				if (!(DataContext is SerialDecodingFilterAddViewModel serialDecodingFilterAddViewModel)) return;

				if (serialDecodingFilterAddViewModel.Add.CanExecute(null))
				{
					serialDecodingFilterAddViewModel.Add.Execute(null);
					PopUpWindow.Close();
				}
			}
		}
	}
}
