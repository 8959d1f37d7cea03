using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;

using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Common.Types.Mouse;
using Velbebex.Common.Types.Touch;
using Velbebex.Interfaces.Drawing;
using Cursors = Velbebex.Interfaces.Drawing.Cursors;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.Viewports;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    ///     A view-model of a drawn graph: its view sets <see cref="Size" /> (device pixels) and the screen's
    ///     scale, and shows each <see cref="Image" /> that the back end draws for that size.
    /// </summary>
    public abstract class GraphImageViewModelBase : ViewModelBase, IScaledContent
    {
        private IImage image;
        private Size size;
        private double scaleFactorX = 1.0;
        private double scaleFactorY = 1.0;

        protected GraphImageViewModelBase()
        {
            RequestRedraw = new RelayCommand(Redraw);
        }

        public IImage Image
        {
            get => image;
            protected set => SetProperty(ref image, value);
        }

        public Size Size
        {
            get => size;
            set
            {
                // Redraws only when the size really changes; setting the same size again draws
                // nothing.
                if (SetProperty(ref size, value))
                    Redraw();
            }
        }

        public double ScaleFactorX
        {
            get => scaleFactorX;
            set => SetProperty(ref scaleFactorX, value);
        }

        public double ScaleFactorY
        {
            get => scaleFactorY;
            set => SetProperty(ref scaleFactorY, value);
        }

        public ICommand RequestRedraw { get; }

        /// <summary>
        /// The scale factors are only stored for the view; changing them does not redraw.
        /// </summary>
        public void SetScaleFactor(double scaleX, double scaleY)
        {
            ScaleFactorX = scaleX;
            ScaleFactorY = scaleY;
        }

        /// <summary>Draws the graph again at the current size.</summary>
        public void Redraw()
        {
            // A zero or negative dimension, as before the first layout, draws nothing, as does a
            // disposed view-model; Image keeps its last picture.
            if (size.Width > 0 && size.Height > 0 && !IsDisposed)
                Image = Render(size.Width, size.Height);
        }

        /// <summary>
        /// Called only from Redraw, with both dimensions above zero.
        /// </summary>
        protected abstract IImage Render(int width, int height);
    }

    /// <summary>
    ///     The scope graph: the current machine's captured buffers drawn over the grid, redrawn when another
    ///     file is loaded; mouse and touch input tracked for the tooltip and the tools.
    /// </summary>
    public sealed class GraphViewModel : GraphImageViewModelBase
    {
        private readonly PPS.Application application;
        private bool clickInfoVisibility;
        private Point tooltipLocation;
        private Cursors cursor = Cursors.Arrow;
        private bool isToolInProgress;
        private Point? pressedAt;

        public GraphViewModel(PPS.Application application)
        {
            this.application = application;
            // Created first because the commands and zoom links below use it. ShouldDispose ends
            // it together with this view-model.
            ZoomOverview = ShouldDispose(new ZoomOverviewViewModel(application));
            if (application != null)
            {
                // The handler is removed on dispose so the application's event no longer holds
                // this view-model. Redraw also checks IsDisposed.
                application.MachineChanged += Redraw;
                ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => application.MachineChanged -= Redraw));
            }

            MouseEvent = new RelayCommand<MouseInput>(OnMouse);
            MouseDoubleClick = new RelayCommand<MouseInput>(_ => ClickInfoVisibility = !ClickInfoVisibility);
            // the wheel zooms the time axis in (away from the user) and out again
            WheelScrollEvent = new RelayCommand<MouseInput>(input =>
            {
                // A zero delta is ignored. Execute runs without CanExecute, so a zoom-out at 1
                // still goes through ZoomOutX, whose clamp keeps ZoomX at 1.
                if (input != null && input.WheelDelta != 0)
                    (input.WheelDelta > 0 ? ZoomOverview.ZoomInX : ZoomOverview.ZoomOutX).Execute(null);
            });
            // The links returned here end with this view-model. Their callbacks redraw the graph,
            // because Render reads ZoomX and ZoomY.
            ShouldDispose(ZoomOverview.AttachMethodUp(() => ZoomOverview.ZoomX, _ => Redraw()));
            ShouldDispose(ZoomOverview.AttachMethodUp(() => ZoomOverview.ZoomY, _ => Redraw()));
            EnterEvent = new RelayCommand(() => Cursor = Cursors.Cross);
            LeaveEvent = new RelayCommand(() =>
            {
                Cursor = Cursors.Arrow;
                IsToolInProgress = false;
            });
            TouchEnterEvent = new RelayCommand<TouchInput>(t => { if (t != null) TooltipLocation = t.TouchLocation; });
            TouchMoveEvent = new RelayCommand<TouchInput>(t => { if (t != null) TooltipLocation = t.TouchLocation; });
            TouchLeaveEvent = new RelayCommand<TouchInput>(_ => IsToolInProgress = false);
        }

        /// <summary>Whether the information of the last click (its time and value) is shown.</summary>
        public bool ClickInfoVisibility
        {
            get => clickInfoVisibility;
            set => SetProperty(ref clickInfoVisibility, value);
        }

        /// <summary>Where the pointer is, in graph pixels.</summary>
        public Point TooltipLocation
        {
            get => tooltipLocation;
            set => SetProperty(ref tooltipLocation, value);
        }

        public Cursors Cursor
        {
            get => cursor;
            set => SetProperty(ref cursor, value);
        }

        /// <summary>Whether a drag (a tool) is under way on the graph.</summary>
        public bool IsToolInProgress
        {
            get => isToolInProgress;
            set => SetProperty(ref isToolInProgress, value);
        }

        public ICommand MouseEvent { get; }

        public ICommand MouseDoubleClick { get; }

        /// <summary>The overview of the zoomed graph, shown in its floating box.</summary>
        public ZoomOverviewViewModel ZoomOverview { get; }

        private SingleRulerMeasurementViewModel rulerMeasurement;

        /// <summary>The positions of the time rulers, shown in the ruler measurement box.</summary>
        public SingleRulerMeasurementViewModel RulerMeasurement
        {
            get => rulerMeasurement;
            set => SetProperty(ref rulerMeasurement, value);
        }

        /// <summary>The text annotations placed on the graph.</summary>
        public System.Collections.ObjectModel.ObservableCollection<Velbebex.ViewModels.Annotations.TextAnnotationViewModel> Annotations { get; } = new System.Collections.ObjectModel.ObservableCollection<Velbebex.ViewModels.Annotations.TextAnnotationViewModel>();

        public ICommand WheelScrollEvent { get; }

        public ICommand EnterEvent { get; }

        public ICommand LeaveEvent { get; }

        public ICommand TouchEnterEvent { get; }

        public ICommand TouchMoveEvent { get; }

        public ICommand TouchLeaveEvent { get; }

        /// <summary>
        /// Only the main graph passes the zoom; the overview and the other graphs render the
        /// machine without it.
        /// </summary>
        protected override IImage Render(int width, int height) => PPS.Renderer.RenderMachine(application, width, height, ZoomOverview.ZoomX, ZoomOverview.ZoomY);

        private void OnMouse(MouseInput input)
        {
            if (input == null)
                return;

            TooltipLocation = input.Location;
            // MouseDown is tested first, so input carrying both MouseDown and MouseUp counts as a
            // press.
            if (input.Buttons.HasFlag(MouseButtons.MouseDown))
            {
                pressedAt = input.Location;
                IsToolInProgress = true;
                Cursor = Cursors.ClosedHand;
            }
            else if (input.Buttons.HasFlag(MouseButtons.MouseUp))
            {
                pressedAt = null;
                IsToolInProgress = false;
                Cursor = Cursors.Cross;
            }
            else if (pressedAt == null)
            {
                // Reached only on a move while no press is held. Between a press and its release
                // pressedAt is set, and plain moves keep the ClosedHand cursor.
                Cursor = Cursors.Cross;
            }
        }
    }

    /// <summary>The overview of the whole capture while zoomed, with the zoom buttons and slider.</summary>
    public sealed class ZoomOverviewViewModel : GraphImageViewModelBase
    {
        private readonly PPS.Application application;
        private Cursors cursor = Cursors.Arrow;
        private double zoomX = 1.0;
        private double zoomY = 1.0;

        public ZoomOverviewViewModel(PPS.Application application)
        {
            this.application = application;
            if (application != null)
            {
                application.MachineChanged += Redraw;
                ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => application.MachineChanged -= Redraw));
            }
            MouseEvent = new RelayCommand<MouseInput>(input =>
            {
                if (input != null)
                    Cursor = input.Buttons.HasFlag(MouseButtons.LeftButton) && !input.Buttons.HasFlag(MouseButtons.MouseUp) ? Cursors.ClosedHand : Cursors.OpenHand;
            });
            // There is no upper bound; each step doubles, giving 1, 2, 4, 8 and on.
            ZoomInX = new RelayCommand(() => ZoomX *= 2);
            // Halves ZoomX but never goes below 1: 4 goes to 2, then 1, and 1.5 goes to 1 rather
            // than 0.75. CanExecute is false at 1.
            ZoomOutX = new RelayCommand(() => ZoomX = Math.Max(1.0, ZoomX / 2), () => ZoomX > 1.0);
            ZoomInY = new RelayCommand(() => ZoomY *= 2);
            ZoomOutY = new RelayCommand(() => ZoomY = Math.Max(1.0, ZoomY / 2), () => ZoomY > 1.0);
            ZoomSliderButtonRelease = new RelayCommand<MouseButtons>(_ => Cursor = Cursors.Arrow);
        }

        public Cursors Cursor
        {
            get => cursor;
            set => SetProperty(ref cursor, value);
        }

        public double ZoomX
        {
            get => zoomX;
            set => SetProperty(ref zoomX, value);
        }

        public double ZoomY
        {
            get => zoomY;
            set => SetProperty(ref zoomY, value);
        }

        public ICommand MouseEvent { get; }

        public ICommand ZoomInX { get; }

        public ICommand ZoomOutX { get; }

        public ICommand ZoomInY { get; }

        public ICommand ZoomOutY { get; }

        public ICommand ZoomSliderButtonRelease { get; }

        protected override IImage Render(int width, int height) => PPS.Renderer.RenderMachine(application, width, height);
    }
}

namespace Velbebex.ViewModels.Masks
{
    using Velbebex.ViewModels.Graph;

    /// <summary>The graph of the mask editor: the current machine's traces the mask is drawn over, redrawn when another file is loaded.</summary>
    public sealed class MasksGraphViewModel : GraphImageViewModelBase
    {
        private readonly PPS.Application application;

        public MasksGraphViewModel(PPS.Application application)
        {
            this.application = application;
            if (application != null)
            {
                application.MachineChanged += Redraw;
                ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => application.MachineChanged -= Redraw));
            }
        }

        protected override IImage Render(int width, int height) => PPS.Renderer.RenderMachine(application, width, height);
    }
}

namespace Velbebex.ViewModels.Awg
{
    using Velbebex.ViewModels.Graph;

    /// <summary>The graph of the arbitrary waveform editor, with the pointer and touch state of the drawing tools.</summary>
    public sealed class AwgGraphViewModel : GraphImageViewModelBase
    {
        private Point mousePosition;
        private Point touchPosition;
        private bool mouseOverGraph;
        private bool showHandCursor;
        private bool showCrossCursor;
        private bool dragging;

        public AwgGraphViewModel()
        {
            MouseLeftButtonDown = new RelayCommand(() =>
            {
                dragging = true;
                ShowHandCursor = true;
            });
            MouseLeftButtonUp = new RelayCommand(() =>
            {
                dragging = false;
                ShowHandCursor = false;
            });
            MouseWheelUp = new RelayCommand(() => { });
            MouseWheelDown = new RelayCommand(() => { });
            // Touch marks a drag for MouseOverGraph but leaves the hand cursor as it is.
            TouchDown = new RelayCommand(() => dragging = true);
            TouchUp = new RelayCommand(() => dragging = false);
        }

        public Point MousePosition
        {
            get => mousePosition;
            set => SetProperty(ref mousePosition, value);
        }

        public Point TouchPosition
        {
            get => touchPosition;
            set => SetProperty(ref touchPosition, value);
        }

        public bool MouseOverGraph
        {
            get => mouseOverGraph;
            set
            {
                // The cross cursor follows only changes of MouseOverGraph, and it stays hidden
                // when the pointer enters during a drag.
                if (SetProperty(ref mouseOverGraph, value))
                    ShowCrossCursor = value && !dragging;
            }
        }

        public bool ShowHandCursor
        {
            get => showHandCursor;
            set => SetProperty(ref showHandCursor, value);
        }

        public bool ShowCrossCursor
        {
            get => showCrossCursor;
            set => SetProperty(ref showCrossCursor, value);
        }

        public ICommand MouseLeftButtonDown { get; }

        public ICommand MouseLeftButtonUp { get; }

        public ICommand MouseWheelUp { get; }

        public ICommand MouseWheelDown { get; }

        public ICommand TouchDown { get; }

        public ICommand TouchUp { get; }

        /// <summary>The overview of the whole arbitrary waveform, shown in its floating box over the graph.</summary>
        public Velbebex.ViewModels.Awg.ZoomOverview.AwgZoomOverviewGraphViewModel ZoomOverview { get; } = new Velbebex.ViewModels.Awg.ZoomOverview.AwgZoomOverviewGraphViewModel();

        protected override IImage Render(int width, int height) => PPS.Renderer.RenderGrid(width, height);
    }
}

namespace Velbebex.ViewModels.Awg.ZoomOverview
{
    using Velbebex.ViewModels.Graph;

    /// <summary>
    /// Draws only the grid, since it has no application to draw from.
    /// </summary>
    public sealed class AwgZoomOverviewGraphViewModel : GraphImageViewModelBase
    {
        protected override IImage Render(int width, int height) => PPS.Renderer.RenderGrid(width, height);
    }
}

namespace Velbebex.ViewModels.WaveformNavigator
{
    using System.Collections.Generic;
    using System.Linq;

    using Velbebex.Common.Types.Collections;
    using Velbebex.ViewModels.Graph;

    /// <summary>The thumbnail of one buffer in the waveform navigator.</summary>
    public sealed class WaveformNavigatorThumbnailViewModel : GraphImageViewModelBase
    {
        private readonly PPS.Application application;

        public WaveformNavigatorThumbnailViewModel(PPS.Application application, int bufferIndex)
        {
            this.application = application;
            BufferIndex = bufferIndex;
        }

        public int BufferIndex { get; }

        protected override IImage Render(int width, int height) => PPS.Renderer.RenderMachine(application, width, height);
    }

    /// <summary>The waveform navigator: a thumbnail per captured buffer, the selected one shown in the graph.</summary>
    public sealed class ThumbnailViewerViewModel : ViewModelBase
    {
        private readonly PPS.Application application;
        private int selectedBufferIndex;
        private Size thumbnailMatrixDimensions = new Size(1, 1);
        private int xOffset;
        private bool isRunning;

        public ThumbnailViewerViewModel(PPS.Application application)
        {
            this.application = application;
            Buffers = new EventSourceCollection<WaveformNavigatorThumbnailViewModel>();
            RatioChangeRequest = new RelayCommand<double>(_ => { });
            // Built once before subscribing, so the navigator is filled even if the machine never
            // changes.
            Refresh();
            if (application != null)
            {
                application.MachineChanged += Refresh;
                ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => application.MachineChanged -= Refresh));
            }
        }

        public ISynchronizedCollection<WaveformNavigatorThumbnailViewModel> Buffers { get; }

        public int TotalBufferNumber => Buffers.Count;

        public int SelectedBufferIndex
        {
            get => selectedBufferIndex;
            // Clamped to the valid indices. With 5 buffers, 9 becomes 4 and -3 becomes 0; with no
            // buffers, any value becomes 0.
            set => SetProperty(ref selectedBufferIndex, Math.Max(0, Math.Min(value, Math.Max(0, Buffers.Count - 1))));
        }

        /// <summary>How many thumbnails across and down.</summary>
        public Size ThumbnailMatrixDimensions
        {
            get => thumbnailMatrixDimensions;
            set => SetProperty(ref thumbnailMatrixDimensions, value);
        }

        public string ThumbnailSizeName { get; set; } = Velbebex.Common.Types.WaveformNavigator.ThumbnailSize.Small.ToString();

        public int XOffset
        {
            get => xOffset;
            set => SetProperty(ref xOffset, value);
        }

        /// <summary>Whether the device is capturing (the navigator then follows the newest buffer).</summary>
        public bool IsRunning
        {
            get => isRunning;
            set => SetProperty(ref isRunning, value);
        }

        public ICommand RatioChangeRequest { get; }

        private void Refresh()
        {
            // The count is 0 without an application, or when the current machine is not a
            // ScopeMachine, which leaves the navigator empty.
            var count = application?.CurrentMachine is PPS.ScopeMachine machine ? machine.GarrarioMeasurementSystemConfiguration.SourceCount : 0;
            var collection = (EventSourceCollection<WaveformNavigatorThumbnailViewModel>)Buffers;
            // Old thumbnails are disposed before Reset replaces them, so none outlives the list it
            // belonged to.
            foreach (var old in collection)
                old.Dispose();
            collection.Reset(Enumerable.Range(0, count).Select(i => new WaveformNavigatorThumbnailViewModel(application, i)));
            // TotalBufferNumber is computed from Buffers, so its change has to be raised by hand.
            RaisePropertyChanged(nameof(TotalBufferNumber));
            // Set after Reset so that the clamp uses the new count.
            SelectedBufferIndex = 0;
        }
    }
}

namespace Velbebex.GarraRio.Reactive.Annotations
{
    using Velbebex.Common.Types.Drawing;

    /// <summary>
    ///     Maps positions between graph pixels and proportions (0 to 1) of the bounds the annotation lives
    ///     in, following the bounds as they change.
    /// </summary>
    public sealed class ProportionalCoordinatesMap : IDisposable
    {
        private readonly IDisposable subscription;
        private RectangleF bounds;

        public ProportionalCoordinatesMap(IObservable<RectangleF> bounds)
        {
            // Keeps only the latest bounds. Until the first value arrives the bounds are all zero,
            // so every conversion gives 0.
            subscription = bounds.Subscribe(b => this.bounds = b);
        }

        /// <summary>
        /// For example, with X 100 and Width 400, proportion 0.25 maps to 100 + 0.25 * 400 = 200.
        /// Proportions outside 0 to 1 are not clamped and land outside the bounds.
        /// </summary>
        public double ProportionalXToAbsolute(double proportionalX) => bounds.X + proportionalX * bounds.Width;

        public double ProportionalYToAbsolute(double proportionalY) => bounds.Y + proportionalY * bounds.Height;

        /// <summary>
        /// An empty or negative width gives 0 instead of being divided by. For example, with X 100
        /// and Width 400, pixel 300 gives (300 - 100) / 400 = 0.5.
        /// </summary>
        public double AbsoluteXToProportional(double absoluteX) => bounds.Width <= 0 ? 0 : (absoluteX - bounds.X) / bounds.Width;

        public double AbsoluteYToProportional(double absoluteY) => bounds.Height <= 0 ? 0 : (absoluteY - bounds.Y) / bounds.Height;

        /// <summary>
        /// Ends the subscription; the last bounds received stay in use afterward.
        /// </summary>
        public void Dispose() => subscription.Dispose();
    }
}

namespace Velbebex.ViewModels.Annotations
{
    using Velbebex.Common.Types.Drawing;

    /// <summary>A text note placed on a graph, its position kept as proportions of the graph.</summary>
    public sealed class TextAnnotationViewModel : ViewModelBase
    {
        private string value = string.Empty;
        private double proportionalX;
        private double proportionalY;
        /// <summary>
        /// Default size, used until the view sets another.
        /// </summary>
        private double absoluteWidth = 120;
        private double absoluteHeight = 40;
        private RectangleF bounds;

        public string Value
        {
            get => value;
            // Null is stored as empty, so Value is never null.
            set => SetProperty(ref this.value, value ?? string.Empty);
        }

        public double ProportionalX
        {
            get => proportionalX;
            set => SetProperty(ref proportionalX, value);
        }

        public double ProportionalY
        {
            get => proportionalY;
            set => SetProperty(ref proportionalY, value);
        }

        public double AbsoluteWidth
        {
            get => absoluteWidth;
            set => SetProperty(ref absoluteWidth, value);
        }

        public double AbsoluteHeight
        {
            get => absoluteHeight;
            set => SetProperty(ref absoluteHeight, value);
        }

        /// <summary>The area of the graph the annotation lives in.</summary>
        public RectangleF Bounds
        {
            get => bounds;
            set => SetProperty(ref bounds, value);
        }
    }
}
