/*
 * Shows the first viewport grid of the bound view model inline as this control's content and opens
 * every later grid in its own ViewportGridWindow, keeping both in step with the view model's
 * ViewportGrids collection. A data-context change detaches from the old collection, attaches to
 * the new one and adds the grids it already holds, and collection events then add or remove grids.
 * Windowed grids are tracked in viewportGrids so a grid can be matched to its window on removal or
 * closing, while the shared request registers decide where a new window opens.
 */
using Converters;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.MVVM.IoC;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.Grid
{
    /// <summary>
    /// Hosts the main viewport grid and opens further grids in their own windows.
    /// </summary>
    internal sealed class MainViewportGridView : UserControl
    {
        /// <summary>
        /// Null when the data context is not a MainViewportGridViewModel, in which case no grids
        /// are added.
        /// </summary>
        MainViewportGridViewModel? viewModel;
        /// <summary>
        /// While this is null, the next grid added becomes the inline grid instead of getting a
        /// window.
        /// </summary>
        ViewportGridViewModel? mainGrid;
        ViewportGridView? mainGridView;
        /// <summary>
        /// One entry per windowed grid, holding its view model, view and window; the inline grid is
        /// never in this list.
        /// </summary>
        private readonly List<ViewportGridEntry> viewportGrids = new();
        /// <summary>
        /// Static, so each register is resolved once for all instances; both use the same key, and
        /// a pending Request in either one sets where new windows are placed.
        /// </summary>
        private static readonly MemberRequestRegister memberRequestRegister = VelbebexIoC.Default.Resolve<MemberRequestRegister>(StringTable.GetString(20931));
        private static readonly DockRequestRegister dockRequestRegister = VelbebexIoC.Default.Resolve<DockRequestRegister>(StringTable.GetString(20931));

        public MainViewportGridView()
        {
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaches from the previous collection first so its later changes no longer reach
            // this view.
            Cleanup();
            viewModel = e.NewValue as MainViewportGridViewModel;
            Initialise();
        }

        private void Initialise()
        {
            if (viewModel is null)
            {
                return;
            }
            ((INotifyCollectionChanged)viewModel.ViewportGrids).CollectionChanged += OnViewModelViewportGridsChanged;
            // Grids already present are added here because the subscription only reports later
            // changes.
            foreach (var grid in viewModel.ViewportGrids)
            {
                AddGrid(grid);
            }
        }

        private void Cleanup()
        {
            if (viewModel is null)
            {
                return;
            }
            ((INotifyCollectionChanged)viewModel.ViewportGrids).CollectionChanged -= OnViewModelViewportGridsChanged;
        }

        private void OnViewModelViewportGridsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // For Add, NewItems holds the inserted items; OfType skips anything that is
                    // not a grid view model.
                    foreach (var grid in e.NewItems!.OfType<ViewportGridViewModel>())
                        {
                            AddGrid(grid);
                        }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // Iterates over a copy because RemoveGrid removes entries from viewportGrids.
                    foreach (var entry in viewportGrids.ToList())
                        {
                            RemoveGrid(entry.ViewModel);
                        }
                    // Clearing the inline grid as well means the first item of the rebuilt
                    // collection becomes the new inline grid.
                    if (mainGrid is not null)
                    {
                        RemoveGrid(mainGrid);
                    }
                    if (viewModel is not null)
                    {
                        foreach (var grid in viewModel.ViewportGrids)
                        {
                            AddGrid(grid);
                        }
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (var grid in e.OldItems!.OfType<ViewportGridViewModel>())
                        {
                            RemoveGrid(grid);
                        }
                    break;
                // Moving or replacing items changes no windows or content here.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        // The main grid goes inside the ContentControl
        private void AddGrid(ViewportGridViewModel grid)
        {
            if (grid is null)
            {
                return;
            }
            // When no inline grid exists yet, for example for the very first grid, the grid goes
            // into this control; otherwise it gets its own window.
            if (mainGrid is not null)
            {
                AddGridAsWindow(grid);
            }
            else
            {
                AddGridAsControl(grid);
            }
        }

        private void AddGridAsWindow(ViewportGridViewModel viewModel)
        {
            var owner = Window.GetWindow(this);
            // Position the window
            double top = ValueTable.GetDouble(2);
            // Fallback placement, used when there is no owner window and no pending request.
            double left = ValueTable.GetDouble(2);
            double width = ActualWidth + ValueTable.GetDouble(9);
            double height = ActualHeight + ValueTable.GetDouble(10);
            // An owner window replaces the fallback with its own position and a size scaled from
            // its width and height.
            if (owner is not null)
            {
                top = owner.Top;
                left = owner.Left;
                width = owner.Width * ValueTable.GetDouble(11);
                height = owner.Height * ValueTable.GetDouble(11);
            }
            // A member request takes precedence over a dock request; either one subtracts its
            // offset from its anchor, so an anchor of (500, 300) with an offset of (40, 10) gives
            // left 460 and top 290.
            if (memberRequestRegister.Request is not null)
            {
                top = memberRequestRegister.Request.AnchorPoint.Y - memberRequestRegister.Request.OffsetPoint.Y;
                left = memberRequestRegister.Request.AnchorPoint.X - memberRequestRegister.Request.OffsetPoint.X;
                width = memberRequestRegister.Request.BodyView.ActualWidth + ValueTable.GetDouble(12);
                // The system caption height is added on top of the body's height, so the title bar
                // does not take space from the body.
                height = memberRequestRegister.Request.BodyView.ActualHeight + SystemParameters.WindowCaptionHeight + ValueTable.GetDouble(12);
            }
            else if (dockRequestRegister.Request is not null)
            {
                top = dockRequestRegister.Request.AnchorPoint.Y - dockRequestRegister.Request.OffsetPoint.Y;
                left = dockRequestRegister.Request.AnchorPoint.X - dockRequestRegister.Request.OffsetPoint.X;
                width = dockRequestRegister.Request.BodyView.ActualWidth + ValueTable.GetDouble(12);
                height = dockRequestRegister.Request.BodyView.ActualHeight + SystemParameters.WindowCaptionHeight + ValueTable.GetDouble(12);
            }
            var grid = new ViewportGridView { DataContext = viewModel };
            var window = new ViewportGridWindow(ValueTable.GetInt(1) != 0)
            {
                WindowContent = grid,
                MinHeight = ValueTable.GetDouble(13),
                MinWidth = ValueTable.GetDouble(14),
                Width = width,
                Height = height,
                Left = left,
                Top = top,
                WindowStartupLocation = (WindowStartupLocation)ValueTable.GetInt(1)
            };
            // Closing is intercepted so that a close by the user goes through the view model.
            window.Closing += OnGridWindowClosing;
            // Recorded so that RemoveGrid can find the window by its grid and OnGridWindowClosing
            // can find the grid by its window.
            viewportGrids.Add(new ViewportGridEntry(viewModel, grid, window));
            window.Show();
        }

        private void OnGridWindowClosing(object? sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every close is cancelled here; the window only closes when RemoveGrid detaches this
            // handler and then calls Close.
            e.Cancel = true;
            var window = sender as ViewportGridWindow;
            if (window is null)
            {
                return;
            }
            // Matches the sending window to its entry; a window that is not found stays open and
            // nothing else happens.
            var existing = viewportGrids.FirstOrDefault(g => g.Window.Equals(window));
            if (existing is null)
            {
                return;
            }
            // Executes the grid's CloseGrid command with no parameter.
            existing.ViewModel.CloseGrid.Execute(null);
        }

        private void AddGridAsControl(ViewportGridViewModel viewModel)
        {
            if (mainGridView is not null)
            {
                return;
            }
            // mainGrid and mainGridView are set together here and cleared together in RemoveGrid.
            mainGrid = viewModel;
            mainGridView = new ViewportGridView { DataContext = viewModel };
            // AddChild sets this control's Content, which holds a single child, so Content must be
            // empty at this point.
            this.AddChild(mainGridView);
        }

        private void RemoveGrid(ViewportGridViewModel viewModel)
        {
            if (viewModel is null)
            {
                return;
            }
            // The inline grid is released by emptying Content, so the next grid added becomes
            // inline; windows that are already open stay as they are.
            if (viewModel.Equals(mainGrid))
            {
                Content = null;
                mainGridView = null;
                mainGrid = null;
            }
            else
            {
                // A grid that is neither the inline grid nor in the list is ignored.
                var vm = viewportGrids.FirstOrDefault(x => object.Equals(viewModel, x.ViewModel));
                if (vm is null)
                {
                    return;
                }
                // The handler is unhooked before Close so OnGridWindowClosing does not cancel this
                // close, and the entry is then dropped.
                vm.Window.Closing -= OnGridWindowClosing;
                vm.Window.Close();
                viewportGrids.Remove(vm);
            }
        }
    }
}
