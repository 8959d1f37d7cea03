/*
 * Code-behind for a selection item whose click is marked handled, then raises ClosePopupRequest to
 * any subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionEvents;

/// <summary>
/// Interaction logic for ActionEventSelectionItemView.xaml
/// </summary>
internal sealed partial class ActionEventSelectionItemView : UserControl
{
	public event Action? ClosePopupRequest;

	public ActionEventSelectionItemView() => InitializeComponent();

	private void OnClick(object sender, RoutedEventArgs e)
	{
		// Marking the routed click handled stops it bubbling to ancestor elements.
		e.Handled = true;

		// Reading the delegate once keeps the null check and the call on the same instance.
		var handler = ClosePopupRequest;
		if (handler is null)
		{
			return;
		}

		handler();
	}
}
