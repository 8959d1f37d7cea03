/*
 * Opens a popup holding PopupContent below AddButton when AddButton is clicked, and closes it on
 * Escape, Enter, deactivation or unload. The view holds at most one popup in _popupWindow. Open
 * creates and wires it. Close unhooks its handlers, pops it down unless it is already closed, and
 * clears the field so the next click builds a new one.
 */
#pragma warning disable CS1591

namespace GarraRio.Wpf.Triggers.Properties.LogicTrigger
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using global::Converters;
    using Velbebex.MVVM.IoC;
    using Velbebex.Services.PopupService;
    using GarraRio.Wpf.Helpers.PopupService;

    internal sealed partial class LogicTriggerSourcesView : UserControl, IComponentConnector
	{
		/// <summary>
		/// A single popup service, shared by every instance of this view.
		/// </summary>
		private static readonly IPopupService PopupService = VelbebexIoC.Default.Resolve<IPopupService>("Trigger Popup");
		private PopupWindow? _popupWindow;
		
		public LogicTriggerSourcesView()
		{
			InitializeComponent();
			Unloaded += Unloaded2;
		}
		
		void Unloaded2(object sender, RoutedEventArgs e)
		{
			Close(sender, e);
			// Removes this handler so it runs only for the first unload.
			Unloaded -= Unloaded2;
		}

		#region Popup Sub-Window
		
		private bool Open()
		{
			if (_popupWindow is not null)
				return true;

			_popupWindow = PopupService.ShowPopupWindow(PopupContent,
				new PopupPropertySettings
				{
					HasTitleBar = true,
					CanPopOut = true,
					ShowInitiallyAsPoppedOut = false,
					Positions = new List<IPopupPosition>
					{
						new PopupPosition(new PopupParent(AddButton), true)
						{
							ParentRelation = PopupRelation.BottomLeft,
							ChildRelation = PopupRelation.TopLeft
						}
					}
				}) as PopupWindow;

			// A null result, which includes a window that is not a PopupWindow, wires nothing and
			// returns true, just as when a popup is already open.
			if (_popupWindow is null)
				return true;

			// PopupContent's bindings then resolve against the same object as this view's.
			_popupWindow.DataContext = DataContext;
			_popupWindow.KeyDown += PopupWindow_KeyDown;
			_popupWindow.Deactivated += Close;
			return false;
		}

		private void PopupWindow_KeyDown(object sender, KeyEventArgs e)
		{
			var key = e.Key;
			if (key == Key.Escape)
			{
				Close(sender, e);
			}
			else if (key == Key.Enter)
			{
				Close(sender, e);
			}
		}

		private void Close(object sender, EventArgs e)
		{
			if (_popupWindow is null)
				return;

			_popupWindow.Deactivated -= Close;
			_popupWindow.KeyDown -= PopupWindow_KeyDown;
			if (!_popupWindow.IsClosed)
				PopupService.PopDown(_popupWindow);

			_popupWindow = null;
		}
		#endregion

		/// <summary>
		/// The click is marked handled only when Open has just created and wired a new popup.
		/// </summary>
		private void OnAdd(object sender, MouseButtonEventArgs e) => e.Handled = !Open();
	}
}
