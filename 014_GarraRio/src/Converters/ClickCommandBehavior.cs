using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Converters;

/// <summary>Wraps handling to allow click and touch to work but not when dragging</summary>
internal sealed class ClickCommandBehavior : IDisposable
{
	/// <summary>
	/// Written by touch-up and mouse-leave. While it is set, mouse-down skips capture and mouse-up
	/// skips the command. This keeps the mouse events that follow a touch from running the command
	/// a second time.
	/// </summary>
	private bool _touchHandled;

	private readonly ContentControl _source;

	private readonly Func<ICommand> _command;

	private readonly Func<object> _commandParameter;

	public ClickCommandBehavior(ContentControl source, Func<ICommand> command, Func<object> commandParameter)
	{
		_source = source;
		_commandParameter = commandParameter;
		_command = command;
	}

	private void DetachHandlers()
	{
		// Each call builds new delegates. RemoveHandler still removes the earlier registrations
		// because delegates compare by target and method.
		_source.RemoveHandler(UIElement.TouchDownEvent, (Delegate)new EventHandler<TouchEventArgs>(OnTouchDown));
		_source.RemoveHandler(UIElement.MouseLeftButtonUpEvent, (Delegate)new MouseButtonEventHandler(OnMouseLeftButtonUp));
		_source.RemoveHandler(UIElement.TouchUpEvent, (Delegate)new EventHandler<TouchEventArgs>(OnTouchUp));
		_source.RemoveHandler(UIElement.MouseLeftButtonDownEvent, (Delegate)new MouseButtonEventHandler(OnMouseLeftButtonDown));
		_source.RemoveHandler(UIElement.MouseLeaveEvent, (Delegate)new RoutedEventHandler(OnMouseLeave));
	}

	public void AttachHandlers()
	{
		// Removing before adding means repeated calls never register a handler twice. Removing a
		// handler that was never added does nothing.
		_source.RemoveHandler(UIElement.TouchDownEvent, (Delegate)new EventHandler<TouchEventArgs>(OnTouchDown));
		_source.RemoveHandler(UIElement.MouseLeaveEvent, (Delegate)new RoutedEventHandler(OnMouseLeave));
		_source.RemoveHandler(UIElement.MouseLeftButtonDownEvent, (Delegate)new MouseButtonEventHandler(OnMouseLeftButtonDown));
		_source.RemoveHandler(UIElement.MouseLeftButtonUpEvent, (Delegate)new MouseButtonEventHandler(OnMouseLeftButtonUp));
		_source.RemoveHandler(UIElement.TouchUpEvent, (Delegate)new EventHandler<TouchEventArgs>(OnTouchUp));
		// The third argument decides whether this handler still runs after another handler has
		// marked the event handled.
		_source.AddHandler(UIElement.MouseLeaveEvent, (Delegate)new RoutedEventHandler(OnMouseLeave), ValueTable.GetInt(4) != 0);
		_source.AddHandler(UIElement.MouseLeftButtonDownEvent, (Delegate)new MouseButtonEventHandler(OnMouseLeftButtonDown), ValueTable.GetInt(4) != 0);
		_source.AddHandler(UIElement.MouseLeftButtonUpEvent, (Delegate)new MouseButtonEventHandler(OnMouseLeftButtonUp), ValueTable.GetInt(4) != 0);
		// The touch handlers use the two-argument overload, so they are skipped once an earlier
		// handler marks the event handled.
		_source.AddHandler(UIElement.TouchDownEvent, (Delegate)new EventHandler<TouchEventArgs>(OnTouchDown));
		_source.AddHandler(UIElement.TouchUpEvent, (Delegate)new EventHandler<TouchEventArgs>(OnTouchUp));
	}

	/// <summary>Clears the touch flag when the mouse leaves</summary>
	/// <param name="sender">The button being left</param>
	/// <param name="e">The event used for leaving</param>
	private void OnMouseLeave(object sender, RoutedEventArgs e)
	{
		_touchHandled = ValueTable.GetInt(1) != 0;
		e.Handled = ValueTable.GetInt(4) != 0;
	}

	/// <summary>If the mouse is released over the button, and no touch has just been handled, it executes the button command</summary>
	/// <param name="sender">The button being clicked</param>
	/// <param name="e">The event used to detect the click</param>
	private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		bool isInside = ValueTable.GetInt(4) != 0;
		Control control = (Control)sender;
		// A null hit test at the release point means the pointer ended outside the control while
		// it held capture.
		if (control.InputHitTest(e.GetPosition(control)) == null)
		{
			isInside = ValueTable.GetInt(1) != 0;
		}
		// Capture is released before the touch check, so the capture from mouse-down is freed even
		// when the command is skipped.
		control.ReleaseMouseCapture();
		if (_touchHandled)
		{
			return;
		}
		if (isInside)
		{
			// Both getters run on every release, so the current command and parameter are used
			// rather than the ones from construction.
			object parameter = _commandParameter();
			ICommand command = _command();
			if (command.CanExecute(parameter))
			{
				command.Execute(parameter);
			}
		}
		e.Handled = ValueTable.GetInt(4) != 0;
	}

	/// <summary>Captures the mouse so that the release can be checked against the button</summary>
	/// <param name="sender">The button being pressed</param>
	/// <param name="e">The event of the press</param>
	private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (!_touchHandled)
		{
			((Control)sender).CaptureMouse();
			e.Handled = ValueTable.GetInt(4) != 0;
		}
	}

	/// <summary>If the touch ends over the button it executes the button command</summary>
	/// <param name="sender">The button being touched</param>
	/// <param name="e">The event used to detect the touch</param>
	private void OnTouchUp(object sender, TouchEventArgs e)
	{
		Control control = (Control)sender;
		TouchPoint touchPoint = e.GetTouchPoint(control);
		// A missing touch point counts as a hit, so the command still runs.
		if (touchPoint == null || control.InputHitTest(touchPoint.Position) != null)
		{
			object parameter = _commandParameter();
			ICommand command = _command();
			if (command.CanExecute(parameter))
			{
				command.Execute(parameter);
			}
		}
		// Frees the capture taken in OnTouchDown only after the command has run.
		control.ReleaseTouchCapture(e.TouchDevice);
		e.Handled = ValueTable.GetInt(4) != 0;
		_touchHandled = ValueTable.GetInt(4) != 0;
	}

	/// <summary>Captures the touch device</summary>
	/// <param name="sender">The button touched</param>
	/// <param name="e">The event of the touch</param>
	private void OnTouchDown(object sender, TouchEventArgs e)
	{
		((Control)sender).CaptureTouch(e.TouchDevice);
		e.Handled = ValueTable.GetInt(4) != 0;
	}

	public void Dispose()
	{
		// Only detaches the handlers, so calling it twice does no harm.
		DetachHandlers();
	}
}
