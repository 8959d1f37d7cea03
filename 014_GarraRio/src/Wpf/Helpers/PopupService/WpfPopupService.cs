/*
 * Hosts WPF view elements in popup windows and places them on screen. ShowPopupWindow takes an
 * element out of its container, records that container under the popup's Guid, puts the element
 * into a new popup window, and places it: the base class computes a device-pixel position, which
 * is mapped through the owner window's matrix before the window is moved. PopDown hides the
 * window, gives the element back to its recorded container, and queues the window to be closed
 * when the main window is next activated. While popups are open, each move of the main window
 * shifts every locked popup by the same distance. ShowPopup creates a view off the UI thread and
 * then shows it on the main thread through a popup manager, allowing one popup per view-model
 * type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Point = Velbebex.Common.Types.Drawing.Point;
using VelbebexBase = Velbebex.Services.PopupService.PopupServiceBase;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.Interfaces;

namespace Converters
{
    /// <summary>
    /// Implements <see cref="IPopupService"/> using the
    /// <see cref="GarraRio.Wpf.Helpers.PopupService.PopupWindow"/> class.
    /// The content of a popup is detached from its parent while the popup is shown
    /// and given back to that parent when the popup is popped down.
    /// </summary>
    internal sealed class WpfPopupService : VelbebexBase
    {
        #region fields

        /// <summary>
        /// Popups that are shown and not yet popped down; the main-window move handler walks this
        /// list to move the locked ones.
        /// </summary>
        private readonly IList<IPopupWindow> _openingPopupWindows = new List<IPopupWindow>();
        /// <summary>
        /// Resolved once for the type; the constructor throws if the main view is not a Window.
        /// </summary>
        private static readonly Window MainWindow = VelbebexIoC.Default.Resolve<IViewLocator>("main").MainView as Window;
        private static readonly IViewLocator ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("main");
        private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("main");

        /// <summary>
        /// Popped-down windows stay open but hidden in this list until MainWindow_Activated closes
        /// them.
        /// </summary>
        private readonly IList<IPopupWindow> _closingPopupWindows = new List<IPopupWindow>();

        /// <summary>
        /// Last known main-window rectangle. It starts empty, is filled by the first size change,
        /// and is then updated on each move, so each move's distance is measured from it.
        /// </summary>
        private Velbebex.Common.Types.Drawing.Rectangle _mainWindowPosition;

        /// <summary>
        /// Popup Guid to the container that held the body before it was detached; ResetParent reads
        /// and removes the entry. Add throws on a duplicate Guid.
        /// </summary>
        private readonly Dictionary<Guid, object> _parentDictionary = new Dictionary<Guid, object>();
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new instance of the <see cref="WpfPopupService"/>
        /// </summary>
        public WpfPopupService()
        {
            if (MainWindow == null)
            {
                throw new InvalidOperationException("MainWindow_NullRef_Error");
            }
            // These handlers keep popups in step with the main window: moves shift locked popups,
            // the first resize records its rectangle, and activation closes queued popups.
            MainWindow.LocationChanged += MainWindow_LocationChanged;
            MainWindow.SizeChanged += MainWindow_SizeChanged;
            MainWindow.Activated += MainWindow_Activated;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Shows a popup containing the view of the <paramref name="viewModel"/> that is opened
        /// at a position relative to the main view.
        /// </summary>
        /// <param name="viewModel">A <see cref="Velbebex.MVVM.Base.ViewModelBase"/> that is located into a popup.</param>
        /// <param name="settings">The settings used to create the popup window.</param>
        /// <param name="relation">The relation of the popup position.</param>
        public override void ShowPopup(Velbebex.MVVM.Base.ViewModelBase viewModel, IPopupSettings settings, PopupRelation relation = PopupRelation.None)
        {
            // A second call for a view-model type still in OpenPopups returns without showing
            // anything.
            if (OpenPopups.Any(pair => pair.Key == viewModel.GetType()))
            {
                return;
            }

            if (relation == PopupRelation.None)
            {
                // With Left, the popup opens beside the main view, e.g. ComputeNewPopupPosition
                // gives x = parent.Left - width - gap.
                relation = PopupRelation.Left;
            }
            // Copy of the settings with a single position anchored to the main view, margin 0, and
            // both relations set to the chosen one.
            var popupSettings = new PopupPropertySettings(settings)
            {
                Positions = new List<IPopupPosition>{new PopupPosition(new GarraRio.Wpf.Helpers.PopupService.PopupParent(ViewLocator.MainView as FrameworkElement), 0){ParentRelation = relation, ChildRelation = relation}}
            };
            Synchronizer.InvokeInBackground(
                () =>
                    {
                        var view = ViewLocator.CreateView(viewModel.GetType(), viewModel);
                        if (view != null)
                        {
                            Synchronizer.InvokeOnMainThread(
                                () =>
                                {
                                    var manager = new PopupWindowManager(popupSettings, () => view, () => null, () => null);
                                    // Removing the entry on close or dismiss lets the same
                                    // view-model type be shown again.
                                    manager.ClosedOrDismissed += () => OpenPopups.TryRemove(viewModel.GetType(), out _);
                                    manager.ParentClick();
                                });
                            OpenPopups.TryAdd(viewModel.GetType(), view);
                        }
                    });
        }


        private static Point ConvertPointUsingMatrix(Point point, Matrix matrix)
        {
            // Integer coordinates go in, and the transformed values are truncated; a scale of 1.5
            // maps (101, 51) to (151.5, 76.5) and so to (151, 76).
            var p = matrix.Transform(new System.Windows.Point(point.X, point.Y));
            return new Point((int)p.X, (int)p.Y);
        }
        #endregion

        /// <summary>
        /// Opens a window containing the <paramref name="viewObject"/>.
        /// </summary>
        /// <param name="viewObject">A <see cref="FrameworkElement" /> to be showed into the popup.</param>
        /// <param name="settings">The settings used to create the popup window.</param>
        public override IPopupWindow ShowPopupWindow(object viewObject, IPopupSettings settings)
        {
            // Anything other than a FrameworkElement, null included, throws ArgumentNullException.
            var framework = viewObject as FrameworkElement;
            if (framework is null)
                throw new ArgumentNullException(nameof(viewObject));

            var parent = Window.GetWindow(framework);
            // The owner is the window holding the element, else the main window; alpha 0 gives a
            // fully transparent background, which needs AllowsTransparency.
            var popup = new GarraRio.Wpf.Helpers.PopupService.PopupWindow(settings)
            {
                Owner = parent ?? MainWindow,
                Background = new SolidColorBrush(new System.Windows.Media.Color { A = 0, R = 24, G = 24, B = 24 }),
                AllowsTransparency = true
            };
            try
            {
                // The old container is recorded before the detach so PopDown or the failure path
                // can put the body back; a null container is stored too, and ResetParent then
                // leaves the body detached.
                _parentDictionary.Add(popup.Guid, framework.Parent);
                
                popup.Body = framework;
                DetachFromParent(framework);
                // A window shown without activation is not left maximized.
                if (!popup.ShowActivated && popup.WindowState == WindowState.Maximized)
                {
                    popup.WindowState = WindowState.Normal;
                }

                // The width is fixed to the first position's parent width, or 0 when there is
                // none.
                if (settings.UseParentWidth)
                {
                    popup.Width = GetParentWidth(settings);
                    popup.MaxWidth = popup.Width;
                    popup.MinWidth = popup.Width;
                }
                // The window is shown fully transparent so it can be sized and moved before it
                // becomes visible at opacity 1.
                popup.Opacity = 0.0;
                popup.Show();
                if (popup.ShowActivated)
                {
                    popup.Activate();
                }
                var sizeToContent = popup.SizeToContent;
                popup.SizeToContent = SizeToContent.Manual;
                popup.SizeToContent = sizeToContent;

                // The measuring window takes the popup's size scaled into the owner's units: with
                // width 400, device M11 1.5 and owner M11 1.25, it gets 480.
                var deviceMatrix = popup.GetDeviceTransform(popup.FindPresenter().WorkingArea.Location);
                var ownerMatrix = WindowGeometry.ComputeMatrix(popup.Owner);
                // This window only serves as the IPopupSize for ComputeNewPopupPosition, and the
                // finally block closes it even when that call throws PositionNotResolvable.
                var measureWindow = new GarraRio.Wpf.Helpers.PopupService.PopupWindow(settings)
                {
                    Width = popup.Width * deviceMatrix.M11 / ownerMatrix.M11,
                    Height = popup.Height * deviceMatrix.M22 / ownerMatrix.M22
                };
                Point newPopupPosition;
                try
                {
                    newPopupPosition = ConvertPointUsingMatrix(ComputeNewPopupPosition(settings, measureWindow), ownerMatrix);
                }
                finally
                {
                    measureWindow.CloseWindow();
                }
                newPopupPosition = popup.CalculatePosition(newPopupPosition, null);
                MoveAndResizeIfNeeded(settings, newPopupPosition, popup);
                var windowPoint = popup.ToWindowPoint(newPopupPosition);

                // On each resize, the top-left corner is mapped through the popup's matrix,
                // recomputed for the new size, and mapped back through the inverted matrix before
                // the window is moved.
                popup.SizeChanged += (sender, args) =>
                {
                    var windowRect = WindowGeometry.ComputeWindowRectangle(popup);
                    var matrix = WindowGeometry.ComputeMatrix(popup);
                    var position = ConvertPointUsingMatrix(windowRect.TopLeft, matrix);
                    var newPosition = popup.CalculatePosition(position,
                        new Velbebex.Common.Types.Drawing.Size((int)args.NewSize.Width, (int)args.NewSize.Height));
                    matrix.Invert();
                    position = ConvertPointUsingMatrix(newPosition, matrix);
                    popup.MoveTo(position.X, position.Y);
                };
                popup.MoveTo((int)windowPoint.X, (int)windowPoint.Y);

                popup.Opacity = 1.0;
                // Tracked so that main-window moves can shift it while it is locked.
                _openingPopupWindows.Add(popup);
                return popup;
            }
            catch (PositionNotResolvable)
            {
                // When the parent is not shown, the body goes back to its container and the window
                // closes; the null return makes the manager's Show leave its state unchanged.
                ResetParent(popup);
                popup.CloseWindow();
                return null;
            }
                
        }

        /// <summary>
        /// Acts only when a reduce flag is set and a screen is found for the desired rectangle; a
        /// dimension larger than that screen's working area is cut to it, e.g. height 1200 on a
        /// 1040 working area becomes 1040.
        /// </summary>
        private static void MoveAndResizeIfNeeded(IPopupSettings settings, Point location,
            GarraRio.Wpf.Helpers.PopupService.PopupWindow popupWindow)
        {
            if (!settings.ReduceWidthToFitScreen && !settings.ReduceHeightToFitScreen)
                return;
            var desiredRect = new System.Drawing.Rectangle(location.X, location.Y, (int)popupWindow.Width, (int)popupWindow.Height);
            var scr = ScreenInfoFactory.GetAllScreens().GetScreen(desiredRect);
            if (scr == null)
                return;
            var screen = scr.WorkingArea;
            if (settings.ReduceWidthToFitScreen)
            {
                if (popupWindow.Width > screen.Width)
                {
                    location.X = screen.Left;
                    popupWindow.Width = screen.Width;
                }
            }

            if (settings.ReduceHeightToFitScreen && popupWindow.Height > screen.Height)
            {
                location.Y = screen.Top;
                popupWindow.Height = screen.Height;
            }
        }

        /// <summary>
        /// Hides the window with the specified <paramref name="popupWindow"/> and gives its content back to its previous parent.
        /// </summary>
        /// <param name="popupWindow">An <see cref="IPopupWindow" /> to be removed from the view.</param>
        public override void PopDown(IPopupWindow popupWindow)
        {
            // Windows that are not PopupWindow are ignored.
            if (popupWindow is not GarraRio.Wpf.Helpers.PopupService.PopupWindow popout)
                return;
            var owner = popout.Owner;
            owner ??= MainWindow;
            // The window is hidden and loses its owner, leaves the open list, gives its body back,
            // and is queued for closing; activating the main window then closes the queue.
            popout.IsVisible = false;
            popout.Owner = null;
            _openingPopupWindows.Remove(popout);
            ResetParent(popout);
            _closingPopupWindows.Add(popout);
            owner.Activate();
        }

        public GarraRio.Wpf.Helpers.PopupService.PopupWindow FindPopupWindow(PopupIdentifiers popupIdentifiers)
        {
            // Returns the first application window with the given identifier, or null.
            return Application.Current.Windows.OfType<GarraRio.Wpf.Helpers.PopupService.PopupWindow>()
                .FirstOrDefault(popupWindow => popupWindow.Identifiers == popupIdentifiers);
        }

        void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            var newMainWindowPos = WindowGeometry.ComputeWindowRectangle(MainWindow);

            // A main-window move from (100, 100) to (130, 90) moves each locked popup by (30,
            // -10).
            if (newMainWindowPos.X != _mainWindowPosition.X || newMainWindowPos.Y != _mainWindowPosition.Y )
            {
                var xChange = newMainWindowPos.X - _mainWindowPosition.X;
                var yChange = newMainWindowPos.Y - _mainWindowPosition.Y;
                foreach (var popupWindow in _openingPopupWindows.Where((window) => window.IsLocked))
                {
                    popupWindow.MoveBy(xChange, yChange);
                }

                _mainWindowPosition = newMainWindowPos;
            }
        }

        void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The rectangle is recorded only while it still has zero width or height, so only the
            // first size change sets it.
            if (_mainWindowPosition.Width == 0 || _mainWindowPosition.Height == 0)
                _mainWindowPosition = WindowGeometry.ComputeWindowRectangle(MainWindow);
        }

        void MainWindow_Activated(object sender, EventArgs e)
        {
            // Queued windows close oldest first; entries that are not a Window are just dropped.
            if (_closingPopupWindows.Count > 0)
            {
                while (_closingPopupWindows.Count > 0)
                {
                    if (_closingPopupWindows[0] is Window w)
                    {
                        w.Close();
                    }

                    _closingPopupWindows.RemoveAt(0);
                }
            }
        }


        #region PopupParent

        /// <summary>
        /// Takes the element out of whichever supported container holds it; a parent of any other
        /// type throws ArgumentException.
        /// </summary>
        internal static void DetachFromParent(FrameworkElement element)
        {
            if (element?.Parent is null)
                return;

            switch (element.Parent)
            {
                case ContentControl cc:
                    if (Equals(cc.Content, element))
                        cc.Content = null;
                    break;

                case Panel panel:
                    if (panel.Children.Contains(element))
                        panel.Children.Remove(element);
                    break;

                case ItemsControl itemsControl:
                    if (itemsControl.Items.Contains(element))
                        itemsControl.Items.Remove(element);
                    break;

                case ContentPresenter presenter:
                    if (Equals(presenter.Content, element))
                        presenter.Content = null;
                    break;


                case Decorator decorator:
                    if (Equals(decorator.Child, element))
                        decorator.Child = null;
                    break;
                default:
                    throw new ArgumentException("Unknown_Input_Control");
            }
        }

        private void ResetParent(GarraRio.Wpf.Helpers.PopupService.PopupWindow popupWindow)
        {
            // The body is first detached from the popup, then reattached to its recorded container
            // and the entry removed; with no recorded container the body stays detached.
            if (popupWindow is null)
                return;
            var body = popupWindow.Body;
            DetachFromParent(body);
            if (_parentDictionary.ContainsKey(popupWindow.Guid) && _parentDictionary[popupWindow.Guid] != null && body != null)
            {
                AttachToParent(_parentDictionary[popupWindow.Guid], body);
                _parentDictionary.Remove(popupWindow.Guid);
            }
        }

        internal static void AttachToParent(object oldParent, FrameworkElement newChild)
        {

            // Mirrors DetachFromParent: the child is added only if it is not already there, so a
            // repeated call does not add it twice, and an unknown container throws.
            switch (oldParent)
            {
                case ContentControl cc:
                    if (!Equals(cc.Content, newChild))
                        cc.Content = newChild;
                    break;

                case Panel panel:
                    if (!panel.Children.Contains(newChild))
                        panel.Children.Add(newChild);
                    break;

                case ItemsControl itemsControl:
                    if (!itemsControl.Items.Contains(newChild))
                        itemsControl.Items.Add(newChild);
                    break;

                case ContentPresenter presenter:
                    if (!Equals(presenter.Content, newChild))
                        presenter.Content = newChild;
                    break;


                case Decorator decorator:
                    if (!Equals(decorator.Child, newChild))
                        decorator.Child = newChild;
                    break;
                default:
                    throw new ArgumentException("Unknown_Output_Control");
            }
        }
        #endregion
    }
}
