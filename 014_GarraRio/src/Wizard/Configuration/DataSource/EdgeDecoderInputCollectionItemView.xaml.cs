/*
 * Opens a popup of PopupContent with no title bar, anchored to anchorButton, when that element is
 * clicked, and closes it when the popup deactivates, when Return or Escape is pressed in it, or
 * when this view unloads. The _popupWindow field holds the state: TogglePopup opens a popup only
 * while it is null, and OnClosePopupRequest detaches both handlers, pops the window down unless it
 * is already closed, and clears the field.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Converters;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.DataSource;

internal sealed partial class EdgeDecoderInputCollectionItemView : UserControl
{
	/// <summary>
	/// Resolved once under a fixed key, so every instance shares one popup service.
	/// </summary>
	private static readonly IPopupService _popupService = VelbebexIoC.Default.Resolve<IPopupService>("AutoConnect_SerialDecoding_Wizard_PopOut_Popup_StatusColumn_CaptureOn_EdgeInput");

	private PopupWindow _popupWindow;

	public EdgeDecoderInputCollectionItemView()
	{
		InitializeComponent();
		base.Unloaded += OnUnloaded;
	}

	private void OnUnloaded(object sender, RoutedEventArgs e)
	{
		OnClosePopupRequest(sender, e);
	}

	private bool TogglePopup()
	{
		if (_popupWindow == null)
		{
			_popupWindow = _popupService.ShowPopupWindow(
				PopupContent, new PopupPropertySettings
				{
					HasTitleBar = false,
					CanPopOut = false,
					ShowInitiallyAsPoppedOut = true,
					Positions = new List<IPopupPosition>
					{
						new PopupPosition(new PopupParent(anchorButton), 0)
						{
							ParentRelation = PopupRelation.BottomRight,
							ChildRelation = PopupRelation.TopRight
						}
					}
				}) as PopupWindow;
			// A null result or one that is not a PopupWindow leaves the click unhandled.
			if (_popupWindow == null)
			{
				return false;
			}
			_popupWindow.DataContext = base.DataContext;
			_popupWindow.Deactivated += OnClosePopupRequest;
			_popupWindow.KeyDown += OnWindowKeyDown;
			return true;
		}
		return false;
	}

	private void OnWindowKeyDown(object sender, KeyEventArgs e)
	{
		switch (e.Key)
		{
		case Key.Return:
		case Key.Escape:
			OnClosePopupRequest(sender, e);
			break;
		}
	}

	private void OnClosePopupRequest(object sender, EventArgs e)
	{
		if (_popupWindow == null)
		{
			return;
		}
		// Handlers are detached before popping down, so later events from this window no longer
		// reach this view.
		_popupWindow.Deactivated -= OnClosePopupRequest;
		_popupWindow.KeyDown -= OnWindowKeyDown;
		if (!_popupWindow.IsClosed)
		{
			_popupService.PopDown(_popupWindow);
		}
		_popupWindow = null;
	}

	private void OnClosePopupRequest()
	{
		OnClosePopupRequest(null, null);
	}

	private void OnPopupButtonClick(object sender, MouseButtonEventArgs e)
	{
		// Marked handled only when a new popup opened; a click while one is open passes on.
		e.Handled = TogglePopup();
	}
}
