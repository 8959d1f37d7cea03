/*
 * Lets a viewport header be dragged by mouse or touch so that its view is torn into its own
 * window, moved, and dropped. Pressing records where the header was grabbed (OffsetPoint,
 * AnchorPoint and, in a grid window, the hand offset), publishes a grab event, captures the
 * pointer and selects the view model. Each move measures the pointer against the anchor; beyond 10
 * pixels it registers a tear request in the static registry and runs the tear command. Once the
 * tear command can no longer execute, later moves place the hosting window under the pointer and
 * publish move events. Releasing publishes a drop event, releases capture and resets the cursor
 * through Tear.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Converters;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.Viewports;
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.Viewports.Grid;

namespace GarraRio.Wpf.Viewports.Headers
{
	/// <summary>
	/// Interaction logic for MemberHeaderView.xaml
	/// </summary>
	internal partial class MemberHeaderView : UserControl, IMemberBodyPlacement
	{
		#region IMemberBodyPlacement

		/// <summary>
		///     Gets the member identifier.
		/// </summary>
		public Guid MemberId => (Guid) GetValue(memberIdPropertyKey.DependencyProperty);

		/// <summary>
		/// Only the constructor sets this, from the view model's MemberId; outside code can only
		/// read it through MemberId.
		/// </summary>
		public static readonly DependencyPropertyKey memberIdPropertyKey = DependencyProperty.RegisterReadOnly(
			                                                                  ExpressionExtensions
				                                                                  .GetPropertyNameFromTypedExpression<
					                                                                  MemberHeaderView>(c => c.MemberId),
			                                                                  typeof(Guid), typeof(MemberHeaderView),
			                                                                  new PropertyMetadata(Guid.Empty));

		#endregion

		/// <summary>
		/// Screen-device position where the header was grabbed; TearForSimplePointer measures the
		/// tear distance from it.
		/// </summary>
		public static readonly DependencyProperty AnchorPointProperty =
			DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<MemberHeaderView>(c =>
				c.AnchorPoint), typeof(Point), typeof(MemberHeaderView),
				new PropertyMetadata(new Point(0, 0)));

		public Point AnchorPoint
		{
			get { return (Point) GetValue(AnchorPointProperty); }
			private set { SetValue(AnchorPointProperty, value); }
		}

		/// <summary>
		/// Grab position relative to the body, shifted by half the width difference so the header
		/// sits centred over the body. Example: body 400, header 200, click x 30 gives 200 - 100 +
		/// 30 = 130.
		/// </summary>
		public static readonly DependencyProperty OffsetPointProperty =
			DependencyProperty.Register(ExpressionExtensions
					.GetPropertyNameFromTypedExpression<MemberHeaderView>(c => c.OffsetPoint), typeof(Point),
				typeof(MemberHeaderView), new PropertyMetadata(new Point(0, 0)));

		public Point OffsetPoint
		{
			get { return (Point) GetValue(OffsetPointProperty); }
			private set { SetValue(OffsetPointProperty, value); }
		}

		public MemberBodyView BodyView
		{
			get => _body;
			[SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
			protected set => _body = value;
		}

		readonly IEventPublisher ev = VelbebexIoC.Default.Resolve<IEventPublisher>();
		readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
		readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();

		readonly MemberHeaderViewModel vm;
		/// <summary>
		/// Holds up to five recent touch positions, which PointerMove averages to smooth touch
		/// dragging.
		/// </summary>
		readonly Queue<Point> _lastPositions = new Queue<Point>();
		/// <summary>
		/// Static, so every header shares one tear registry and one dock registry.
		/// </summary>
		static readonly MemberRequestRegister _doRequestTear = VelbebexIoC.Default.Resolve<MemberRequestRegister>();
		static readonly DockRequestRegister _doRequestDock = VelbebexIoC.Default.Resolve<DockRequestRegister>();
		/// <summary>
		/// Offset of the pointer from the moved window's top-left corner; it is subtracted from the
		/// pointer position to place the window.
		/// </summary>
		Point _handScaleInCanvas;
		Point _lastPos = new Point(0, 0);
		/// <summary>
		/// When set, the next move of a torn window recomputes the hand offset from OffsetPoint; it
		/// is set by the registry callback and when a touch ends.
		/// </summary>
		bool _isOffsetPending;
		bool _clickForSelect;
		bool _isTouchMove;
		TouchDevice _touchDevice;
		IDisposable _dpiChanged;
		MemberBodyView _body;
		/// <summary>
		/// Multiplied into the anchor when measuring tear distance; reset to 1 and then updated
		/// from DpiChanged events.
		/// </summary>
		double _dpiScaleY = 1, _dpiScaleX = 1;

		const int _minWindowDistanceForTear = 10;

		#region Constructor   

		public MemberHeaderView(MemberHeaderViewModel viewModel, string headerName = null, bool headerNameByResourceKey = false)
		{
			vm = viewModel;

			DataContext = vm;

			// Set before InitializeComponent, so the member id is there before the XAML content is
			// built.
			SetValue(memberIdPropertyKey, vm.MemberId);

			BodyView = new MemberBodyView
			{
				DataContext = vm.Body
			};

			InitializeComponent();

			// Flashes the window whenever IsByTypeSelected becomes true; the subscription is
			// disposed together with the view model.
			vm.ShouldDispose(
				vm.AttachMethodUp(() => vm.IsByTypeSelected, SelectTypeView));

			// Tear only refreshes the cursor, so the cursor follows whether the tear command can
			// run.
			vm.TearCommand.CanExecuteChanged += (_, _) => Tear();

			Tear();

			if (headerName != null)
			{
				if (!headerNameByResourceKey)
				{
					Header.HeaderName = headerName;
				}
				else
				{
					// The name is a resource key here, so it is localized now and again on each
					// culture change.
					Header.HeaderName = _localizer.GetString(headerName);
					vm.ShouldDispose(_localizer.CultureChanged.Subscribe(_ => Header.HeaderName = _localizer.GetString(headerName)));
				}
			}
			else
			{
				// With no header name given, the header shows the view model's Name through a
				// binding.
				Header
					.SetBinding(ViewportHeader.HeaderNameProperty, new Binding { Path = new PropertyPath(nameof(MemberHeaderViewModel.Name)) });
			}
		}

		#endregion

		#region Method

		void SelectTypeView(bool select)
		{
			if (!select)
			{
				return;
			}

			FlashTheView();
		}

		/// <summary>
		/// Restores a minimized host window, and activates it only when the main window is itself
		/// active.
		/// </summary>
		void FlashTheView()
		{
			Window win = Window.GetWindow(this);
			if (win is null)
			{
				return;
			}

			if (win.WindowState == WindowState.Minimized)
			{
				win.WindowState = WindowState.Normal;
			}

			if (_viewLocator.MainView is Window mainWin && mainWin.IsActive)
			{
				win.Activate();
			}
		}

		/// <summary>
		/// Shows a hand cursor while the tear command can execute and an arrow otherwise; nothing
		/// is torn here.
		/// </summary>
		void Tear()
		{
			if (vm.TearCommand.CanExecute(null))
			{
				SetCanTear();
			}
			else
			{
				SetCantTear();
			}
		}

		void Header_OnLoaded(object sender, RoutedEventArgs e)
		{
			if (vm is not null)
			{
				if (vm.IsByTypeSelected)
				{
					FlashTheView();
				}
			}
		}

		/// <summary>
		///     Handles the <see cref="UIElement.PreviewMouseDown" /> event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
		[SuppressMessage("Design", "CA1031:Do not catch general exception types")]
		protected virtual void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Only allow the user to move the view by tearing with the left mouse button.
			if (e.LeftButton != MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed ||
				e.MiddleButton == MouseButtonState.Pressed || e.StylusDevice is not null)
			{
				return;
			}

			// Presses on an element whose parent is a Button are left to that button and start no
			// drag.
			switch (e.OriginalSource)
			{
				case FrameworkElement { Parent: Button }:
					return;
			}

			// Marks a mouse drag in progress; mouse move and mouse up act only while this is set.
			_clickForSelect = true;

			Window win = Window.GetWindow(this);
			ViewportGridWindow gridWin = win as ViewportGridWindow;
			if (gridWin is not null)
			{
				// Only a grid window records the hand offset here; for other windows it comes
				// later from OffsetPoint.
				_handScaleInCanvas = GetMouseOffsetInWindow(gridWin);
			}

			Point clickPos = e.GetPosition(this);
			OffsetPoint = new Point(BodyView.ActualWidth / 2 - ActualWidth / 2 + clickPos.X, clickPos.Y);
			AnchorPoint = DpiExtensions.PointToScreenDevice(this, clickPos);

			ev.Publish(new ViewsGrabEvent((int) AnchorPoint.X, (int) AnchorPoint.Y, this, win));
			CaptureMouse();
			vm.SelectCommand.Execute(null);
		}

		void Header_OnTouchDown(object sender, TouchEventArgs e)
		{
			switch (e.OriginalSource)
			{
				case FrameworkElement { Parent: Button }:
					return;
			}

			// Detaches any earlier touch device first, so its handlers are never subscribed twice.
			TouchEnd();

			_touchDevice = e.TouchDevice;
			_touchDevice.Updated += TouchDevice_Updated;
			_touchDevice.Deactivated += TouchDevice_Deactivated;
			_isTouchMove = true;

			Window win = Window.GetWindow(this);
			ViewportGridWindow gridWin = win as ViewportGridWindow;
			if (gridWin is not null)
			{
				_handScaleInCanvas = GetMouseOffsetInWindow(gridWin);
			}

			Point touchPos = e.GetTouchPoint(this).Position;
			OffsetPoint = new Point(BodyView.ActualWidth / 2 - ActualWidth / 2 + touchPos.X, touchPos.Y);

			// If the conversion fails there is no grab event, capture or selection, yet the event
			// is still marked handled.
			if (DpiExtensions.TryScreenToVisual(this, touchPos, out Point pos))
			{
				AnchorPoint = pos;
				ev.Publish(new ViewsGrabEvent((int) AnchorPoint.X, (int) AnchorPoint.Y, this, win));
				CaptureTouch(e.TouchDevice);
				vm.SelectCommand.Execute(null);
			}

			e.Handled = true;
		}

		/// <summary>
		/// Ends a touch drag: publishes a drop if one was in progress, clears the averaging queue
		/// and marks the hand offset for recomputation.
		/// </summary>
		void TouchDevice_Deactivated(object sender, EventArgs e)
		{
			if (_isTouchMove)
			{
				if (DpiExtensions.TryScreenToVisual(this, this._touchDevice.GetTouchPoint(this).Position,
						out Point pos))
				{
					ev.Publish(new ViewsDropEvent((int) pos.X, (int) pos.Y, this));
				}

				_isTouchMove = false;
			}

			_lastPositions.Clear();

			_isOffsetPending = true;
			TouchEnd();
			Tear();

			Window win = Window.GetWindow(this);
			if (win is not null && win is not ViewportGridWindow)
			{
				WindowSwitcher.RestoreWindow();
			}
		}
		
		protected virtual void OnMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (_clickForSelect)
			{
				Point pos = DpiExtensions.PointToScreenDevice(this, e.GetPosition(this));
				ev.Publish(new ViewsDropEvent((int) pos.X, (int) pos.Y, this));
			}

			_clickForSelect = false;
			// Disposing the subscription lets ChangeChildWinDpi subscribe again on the next drag,
			// because it returns early while one exists.
			_dpiChanged?.Dispose();
			_dpiChanged = null;

			ReleaseMouseCapture();
			Tear();

			Window win = Window.GetWindow(this);
			// Windows other than grid windows are restored through WindowSwitcher after the drop.
			if (win is not null && win is not ViewportGridWindow)
			{
				WindowSwitcher.RestoreWindow();
			}

			e.Handled = true;
		}

		void Header_OnTouchUp(object sender, TouchEventArgs e)
		{
			Point nowPos = DpiExtensions.PointToScreenDevice(this, _touchDevice.GetTouchPoint(this).Position);

			ev.Publish(new ViewsDropEvent((int) nowPos.X, (int) nowPos.Y, this));
			_isTouchMove = false;
			Tear();

			Window win = Window.GetWindow(this);
			if (win is not null && win is not ViewportGridWindow)
			{
				WindowSwitcher.RestoreWindow();
			}

			e.Handled = true;
		}

		void Header_OnMouseMove(object sender, MouseEventArgs e)
		{
			if (!_clickForSelect)
			{
				return;
			}

			if (e.StylusDevice is not null)
			{
				return;
			}

			// Pointer position in screen device units, relative to the header's current window.
			Point nowPos = GetMousePos();

			TearForSimplePointer(nowPos);

			CaptureMouse();

			e.Handled = true;
		}

		/// <summary>
		/// Touch moves are only swallowed; touch tracking runs through TouchDevice.Updated.
		/// </summary>
		void Header_OnTouchMove(object sender, TouchEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Averages the queued positions. Example: (0,0), (10,0), (20,0) gives (10,0). Once five
		/// points are queued, the oldest is dropped after averaging, so each average covers at most
		/// five points.
		/// </summary>
		void PointerMove(System.Windows.Point nowPos)
		{
			_lastPositions.Enqueue(nowPos);

			double totalPosGapX = 0, totalPosGapY = 0;
			foreach (System.Windows.Point pos in _lastPositions)
			{
				totalPosGapX += pos.X;
				totalPosGapY += pos.Y;
			}

			TearForSimplePointer(new System.Windows.Point(totalPosGapX / _lastPositions.Count, totalPosGapY / _lastPositions.Count));

			if (_lastPositions.Count != 5)
			{
				return;
			}

			_lastPositions.Dequeue();
		}

		[SuppressMessage("Design", "CA1031:Do not catch general exception types")]
		void TearForSimplePointer(Point nowPos)
		{
			// When tearing is not possible, x and y stay 0 and the distance check below cannot
			// pass.
			double x = default, y = default;

			var canTear = vm.TearCommand.CanExecute(null);
			if (canTear)
			{
				x = nowPos.X - AnchorPoint.X * _dpiScaleX;
				y = nowPos.Y - AnchorPoint.Y * _dpiScaleY;
			}

			// Example: anchor x 100 at scale 1 and pointer x 115 give x = 15, which is over 10, so
			// a tear is requested.
			if (Math.Abs(x) > _minWindowDistanceForTear ||
				Math.Abs(y) > _minWindowDistanceForTear)
			{
				// Only one tear request is allowed at a time across all headers; while one is
				// pending the move goes on below.
				if (_doRequestTear.Request is null)
				{
					Window win = Window.GetWindow(this);
					if (win is not null)
					{
						win.Focusable = false;
					}

					RequestTear();
					return;
				}
			}

			// The view is still in place (tear still possible), so nothing is moved.
			if (canTear)
			{
				return;
			}

			Window goneWin = Window.GetWindow(this);

			// The main window is never moved by dragging a header.
			if (goneWin is null ||
				goneWin == _viewLocator.MainView as Window)
			{
				return;
			}

			// For a grid window, WindowSwitcher shows it and its overlay window is moved instead.
			if (goneWin is ViewportGridWindow)
			{
				WindowSwitcher.ShowWindow(goneWin);
				goneWin = WindowSwitcher.OverlayWindow;
			}

			goneWin?.PointToScreen(AnchorPoint);

			ApplyMovingBackCursorAppearance();
			ChangeChildWinDpi(goneWin);

			// Example: OffsetPoint (130, 12) with caption height 23 gives a hand offset of (130,
			// 40).
			if (_isOffsetPending)
			{
				_handScaleInCanvas = new Point(OffsetPoint.X,
					OffsetPoint.Y + 5 + SystemParameters.WindowCaptionHeight);
				_isOffsetPending = false;
			}

			// Keeps the pointer at the same offset within the window as it moves.
			double top = nowPos.Y - _handScaleInCanvas.Y;
			double left = nowPos.X - _handScaleInCanvas.X;

			MoveWindowPosition(goneWin, left, top);

			ev.Publish(new ViewsMoveEvent((int) nowPos.X, (int) nowPos.Y, this, goneWin));
		}

		/// <summary>
		/// The registry calls ResetHandOffset back, so the first move after the tear recomputes the
		/// hand offset.
		/// </summary>
		void RequestTear()
		{
			_doRequestTear.RegisterRequest(this, ResetHandOffset, true);
			vm.TearCommand.Execute(null);
		}

		void ResetHandOffset()
		{
			_isOffsetPending = true;
		}

		/// <summary>
		/// Docking counterpart of RequestTear, with the same callback through the dock registry.
		/// </summary>
		public void Arrange()
		{
			_doRequestDock.RegisterRequest(this, ResetHandOffset, true);
			vm.DockCommand.Execute(null);
		}

		/// <summary>
		/// Subscribes to DPI changes of the moved window once per drag; the scales are the ratios
		/// of new to old DPI.
		/// </summary>
		void ChangeChildWinDpi(Window goneWin)
		{
			if (_dpiChanged is not null)
			{
				return;
			}

			if (goneWin is null)
			{
				return;
			}

			_dpiScaleX = 1;
			_dpiScaleY = 1;

			_dpiChanged = Observable.FromEventPattern<DpiChangedEventHandler, DpiChangedEventArgs>(
				            h => goneWin.DpiChanged += h,
				            h => goneWin.DpiChanged -= h)
			            .Subscribe(
				            evt =>
				            {
					            _dpiScaleY = evt.EventArgs.NewDpi.DpiScaleX / evt.EventArgs.OldDpi.DpiScaleX;
					            _dpiScaleX = evt.EventArgs.NewDpi.DpiScaleY / evt.EventArgs.OldDpi.DpiScaleY;
				            });
		}

		/// <summary>
		/// Falls back to (0,0) when the header is in no window.
		/// </summary>
		Point GetMousePos(Window win = null)
		{
			win ??= Window.GetWindow(this);
			if (win is null)
			{
				return new Point(0, 0);
			}

			var mousePos = Mouse.GetPosition(win);
			Point nowPos = DpiExtensions.PointToScreenDevice(win, mousePos);
			return nowPos;
		}

		Point GetMouseOffsetInWindow(ViewportGridWindow win)
		{
			Point mousePos = GetMousePos(win);
			return new Point(mousePos.X - win.Left, mousePos.Y - win.Top);
		}

		[SuppressMessage("Design", "CA1031:Do not catch general exception types")]
		void MoveWindowPosition(Window appWindow, double left, double top)
		{
			if (appWindow is null)
			{
				return;
			}

			// Adds a 5 pixel margin on both axes and the caption height vertically.
			appWindow.Left = left + 5;
			appWindow.Top = top + 5 + SystemParameters.WindowCaptionHeight;
		}

		void ApplyMovingBackCursorAppearance()
		{
			Cursor = Cursors.SizeAll;
		}
		
		/// <summary>
		/// Detaches the handlers of the current touch device and releases all touch captures; does
		/// nothing when no device was stored.
		/// </summary>
		void TouchEnd()
		{
			if (_touchDevice is not null)
			{
				_touchDevice.Updated -= TouchDevice_Updated;
				_touchDevice.Deactivated -= TouchDevice_Deactivated;
				ReleaseAllTouchCaptures();
			}
		}
		
		void TouchDevice_Updated(object sender, EventArgs e)
		{
			// Skips updates when conversion fails, when the position is unchanged, when they come
			// from another device, or after the touch drag has ended.
			if (DpiExtensions.TryScreenToVisual(this, this._touchDevice.GetTouchPoint(this).Position,
					out Point pos) == false ||
				_lastPos.Equals(pos) ||
				sender != _touchDevice ||
				!_isTouchMove)
			{
				return;
			}

			_lastPos = pos;
			PointerMove(pos);
		}
		
		void SetCanTear()
		{
			Cursor = Cursors.Hand ;
		}

		void SetCantTear()
		{
			Cursor = Cursors.Arrow;
		}

		#endregion
	}
}
