using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Views;
using Velbebex.Interfaces.Viewports.Enums;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Commands;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    ///     All the viewport grids of the application: the first is shown in the main window, each further one
    ///     (a member torn out of its viewport) in a window of its own.
    /// </summary>
    public sealed class MainViewportGridViewModel : ViewModelBase
    {
        public MainViewportGridViewModel(params MemberHeaderViewModel[] members)
        {
            ViewportGrids = new ObservableCollection<ViewportGridViewModel>();
            var main = new ViewportGridViewModel(this, false);
            var viewport = new ViewportViewModel(main, new Point(0, 0), new Size(1, 1));
            foreach (var member in members)
            {
                member.Owner = this;
                viewport.MemberHeaders.Add(member);
            }
            main.Viewports.Add(viewport);
            ViewportGrids.Add(main);
        }

        public ObservableCollection<ViewportGridViewModel> ViewportGrids { get; }

        /// <summary>The member headers of every viewport of every grid.</summary>
        public MemberHeaderViewModel[] AllMembers => ViewportGrids.SelectMany(g => g.Viewports).SelectMany(v => v.MemberHeaders).ToArray();

        /// <summary>Moves <paramref name="member" /> out of its viewport into a new grid of its own.</summary>
        internal void TearOut(MemberHeaderViewModel member)
        {
            var owner = FindViewport(member.MemberId);
            if (owner == null || (owner.MemberHeaders.Count == 1 && owner.Grid.Viewports.Count == 1))
                return;

            owner.MemberHeaders.Remove(member);
            var grid = new ViewportGridViewModel(this, true);
            var viewport = new ViewportViewModel(grid, new Point(0, 0), new Size(1, 1));
            viewport.MemberHeaders.Add(member);
            grid.Viewports.Add(viewport);
            ViewportGrids.Add(grid);
        }

        /// <summary>Moves the member <paramref name="memberId" /> into <paramref name="target" />.</summary>
        internal void Dock(Guid memberId, ViewportViewModel target)
        {
            var owner = FindViewport(memberId);
            if (owner == null || owner == target)
                return;

            var member = owner.MemberHeaders.First(m => m.MemberId == memberId);
            owner.MemberHeaders.Remove(member);
            target.MemberHeaders.Add(member);
            if (owner.MemberHeaders.Count == 0 && owner.Grid.IsUtilityViewportGrid)
                CloseGrid(owner.Grid, target);
        }

        /// <summary>Closes a torn-out grid; its members go back to <paramref name="home" /> (the main grid's first viewport).</summary>
        internal void CloseGrid(ViewportGridViewModel grid, ViewportViewModel home = null)
        {
            if (!grid.IsUtilityViewportGrid)
                return;

            home ??= ViewportGrids[0].Viewports[0];
            foreach (var member in grid.Viewports.SelectMany(v => v.MemberHeaders).ToArray())
                home.MemberHeaders.Add(member);
            ViewportGrids.Remove(grid);
            grid.Dispose();
        }

        private ViewportViewModel FindViewport(Guid memberId)
        {
            return ViewportGrids.SelectMany(g => g.Viewports).FirstOrDefault(v => v.MemberHeaders.Any(m => m.MemberId == memberId));
        }
    }

    /// <summary>A grid of viewports split by splitters.</summary>
    public sealed class ViewportGridViewModel : ViewModelBase
    {
        private readonly MainViewportGridViewModel owner;

        public ViewportGridViewModel(MainViewportGridViewModel owner, bool isUtilityViewportGrid)
        {
            this.owner = owner;
            IsUtilityViewportGrid = isUtilityViewportGrid;
            CloseGrid = new RelayCommand(() => owner.CloseGrid(this));
        }

        public ObservableCollection<ViewportViewModel> Viewports { get; } = new ObservableCollection<ViewportViewModel>();

        /// <summary>The splitters between columns (their ratio is an x position).</summary>
        public ObservableCollection<ViewportGridSplitterViewModel> HorizontalSplitters { get; } = new ObservableCollection<ViewportGridSplitterViewModel>();

        /// <summary>The splitters between rows (their ratio is a y position).</summary>
        public ObservableCollection<ViewportGridSplitterViewModel> VerticalSplitters { get; } = new ObservableCollection<ViewportGridSplitterViewModel>();

        /// <summary>Whether this is a grid of its own window rather than the main one.</summary>
        public bool IsUtilityViewportGrid { get; }

        public ICommand CloseGrid { get; }

        public double ScaleFactorX { get; private set; } = 1.0;

        public double ScaleFactorY { get; private set; } = 1.0;

        internal MainViewportGridViewModel Owner => owner;

        /// <summary>The screen's device pixels per unit, handed on to the graphs so that they draw sharp.</summary>
        public void SetScaleFactor(double scaleX, double scaleY)
        {
            ScaleFactorX = scaleX;
            ScaleFactorY = scaleY;
            foreach (var member in Viewports.SelectMany(v => v.MemberHeaders))
                (member.Body.MemberContent as IScaledContent)?.SetScaleFactor(scaleX, scaleY);
            RaisePropertyChanged(nameof(ScaleFactorX));
            RaisePropertyChanged(nameof(ScaleFactorY));
        }
    }

    /// <summary>Content drawn in device pixels, which wants the screen's scale.</summary>
    public interface IScaledContent
    {
        void SetScaleFactor(double scaleX, double scaleY);
    }

    /// <summary>A splitter between the viewports of a grid.</summary>
    public sealed class ViewportGridSplitterViewModel : ViewModelBase
    {
        private double axisRatioValue;
        private double upperValue;
        private double lowerValue;

        public ViewportGridSplitterViewModel(int index, bool isHorizontal, double ratio, double lowerValue = 0.0, double upperValue = 1.0)
        {
            Index = index;
            IsHorizontal = isHorizontal;
            axisRatioValue = ratio;
            this.lowerValue = lowerValue;
            this.upperValue = upperValue;
            UserSetRatioManually = new RelayCommand(() => UserSetRatio = true);
        }

        public int Index { get; }

        public bool IsHorizontal { get; }

        public bool CanDrag { get; set; } = true;

        /// <summary>The splitter's position, as a fraction of the grid's width or height.</summary>
        public double AxisRatioValue
        {
            get => axisRatioValue;
            set => SetProperty(ref axisRatioValue, Math.Max(lowerValue, Math.Min(upperValue, value)));
        }

        public double AxisRatio => AxisRatioValue;

        public double LowerValue
        {
            get => lowerValue;
            set => SetProperty(ref lowerValue, value);
        }

        public double UpperValue
        {
            get => upperValue;
            set => SetProperty(ref upperValue, value);
        }

        public Point Location => IsHorizontal ? new Point(Index, 0) : new Point(0, Index);

        /// <summary>Whether the user has dragged this splitter (so that the layout keeps its ratio).</summary>
        public bool UserSetRatio { get; private set; }

        public ICommand UserSetRatioManually { get; }
    }

    /// <summary>A member dropped on a side of a viewport.</summary>
    public sealed class DockingRequest
    {
        public DockingRequest(Guid memberId, DockPosition dockPosition)
        {
            MemberId = memberId;
            DockPosition = dockPosition;
        }

        public Guid MemberId { get; }

        public DockPosition DockPosition { get; }
    }

    /// <summary>One cell of a grid: its members (graph, measurements …) shown one above the other.</summary>
    public sealed class ViewportViewModel : ViewModelBase
    {
        private Point location;
        private Size span;
        private ViewportMemberType? hoveredMemberType;

        public ViewportViewModel(ViewportGridViewModel grid, Point location, Size span)
        {
            Grid = grid;
            this.location = location;
            this.span = span;
            DockCommand = new RelayCommand<DockingRequest>(request =>
            {
                if (request != null)
                    grid.Owner.Dock(request.MemberId, this);
            });
            HoverCommand = new RelayCommand<ViewportMemberType>(type => HoveredMemberType = type);
        }

        public ViewportGridViewModel Grid { get; }

        public ObservableCollection<MemberHeaderViewModel> MemberHeaders { get; } = new ObservableCollection<MemberHeaderViewModel>();

        /// <summary>The viewport's column and row in its grid.</summary>
        public Point Location
        {
            get => location;
            set => SetProperty(ref location, value);
        }

        /// <summary>How many columns and rows the viewport spans.</summary>
        public Size Span
        {
            get => span;
            set => SetProperty(ref span, value);
        }

        public bool IsDockingEnabled { get; set; } = true;

        /// <summary>The kind of member under the pointer while a member is dragged over this viewport.</summary>
        public ViewportMemberType? HoveredMemberType
        {
            get => hoveredMemberType;
            private set => SetProperty(ref hoveredMemberType, value);
        }

        public ICommand DockCommand { get; }

        public ICommand HoverCommand { get; }
    }

    /// <summary>The header of a viewport member: its name, and the commands to select, tear out and dock it.</summary>
    public class MemberHeaderViewModel : ViewModelBase
    {
        private bool isByTypeSelected;
        private string name;

        public MemberHeaderViewModel(ViewportMemberType memberType, object memberContent, string name = null)
        {
            MemberType = memberType;
            this.name = name ?? memberType.ToString();
            Body = ShouldDispose(new MemberBodyViewModel(memberContent));
            SelectCommand = new RelayCommand(() => IsByTypeSelected = true);
            TearCommand = new RelayCommand(() => Owner?.TearOut(this), () => Owner != null);
            DockCommand = new RelayCommand(() => IsByTypeSelected = false);
        }

        public Guid MemberId { get; } = Guid.NewGuid();

        public ViewportMemberType MemberType { get; }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        public MemberBodyViewModel Body { get; }

        /// <summary>Whether this member is the one of its type that the user chose last.</summary>
        public bool IsByTypeSelected
        {
            get => isByTypeSelected;
            set => SetProperty(ref isByTypeSelected, value);
        }

        /// <summary>The grids this member can be torn out of (set when the layout is made).</summary>
        public MainViewportGridViewModel Owner { get; set; }

        public ICommand SelectCommand { get; }

        public ICommand TearCommand { get; }

        public ICommand DockCommand { get; }
    }

    /// <summary>The body of a viewport member: its content, which may fill the screen.</summary>
    public sealed class MemberBodyViewModel : ViewModelBase
    {
        private bool shouldFullscreen;

        public MemberBodyViewModel(object memberContent)
        {
            MemberContent = memberContent;
            if (memberContent is IDisposable disposable)
                ShouldDispose(disposable);
            LeaveFullscreen = new RelayCommand(() => ShouldFullscreen = false);
            EnterFullscreen = new RelayCommand(() => ShouldFullscreen = true);
        }

        public object MemberContent { get; }

        public bool ShouldFullscreen
        {
            get => shouldFullscreen;
            set => SetProperty(ref shouldFullscreen, value);
        }

        public ICommand LeaveFullscreen { get; }

        public ICommand EnterFullscreen { get; }
    }
}

namespace Velbebex.ViewModels.Viewports.GraphMember
{
    public sealed class GraphMemberHeaderViewModel : MemberHeaderViewModel
    {
        public GraphMemberHeaderViewModel(object graph)
            : base(ViewportMemberType.Graph, graph)
        {
        }
    }
}

namespace Velbebex.ViewModels.Viewports.MainViewportGrid
{
    public sealed class MainViewportGridHeaderViewModel : MemberHeaderViewModel
    {
        public MainViewportGridHeaderViewModel(ViewportMemberType memberType, object content)
            : base(memberType, content)
        {
        }
    }
}

namespace Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator
{
    public sealed class ThumbnailViewerMemberHeaderViewModel : MemberHeaderViewModel
    {
        public ThumbnailViewerMemberHeaderViewModel(object content)
            : base(ViewportMemberType.ThumbnailViewer, content)
        {
        }
    }
}

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Notes
{
    public sealed class NotesMemberHeaderViewModel : MemberHeaderViewModel
    {
        public NotesMemberHeaderViewModel(object content)
            : base(ViewportMemberType.Notes, content)
        {
        }
    }
}

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect
{
    public sealed class ConnectDetectMemberHeaderViewModel : MemberHeaderViewModel
    {
        public ConnectDetectMemberHeaderViewModel(object content)
            : base(ViewportMemberType.ConnectDetect, content)
        {
        }
    }
}

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Measurements
{
    public sealed class MeasurementsMemberHeaderViewModel : MemberHeaderViewModel
    {
        public MeasurementsMemberHeaderViewModel(object content)
            : base(ViewportMemberType.Measurements, content)
        {
        }
    }
}

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Masks
{
    public sealed class MasksMemberHeaderViewModel : MemberHeaderViewModel
    {
        public MasksMemberHeaderViewModel(object content)
            : base(ViewportMemberType.Masks, content)
        {
        }
    }
}

namespace Velbebex.ViewModels.Viewports.UtilityViewports.Awg
{
    public sealed class AwgMemberHeaderViewModel : MemberHeaderViewModel
    {
        public AwgMemberHeaderViewModel(object content)
            : base(ViewportMemberType.Awg, content)
        {
        }
    }
}

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels
{
    public sealed class ChannelLabelsMemberHeaderViewModel : MemberHeaderViewModel
    {
        public ChannelLabelsMemberHeaderViewModel(object content)
            : base(ViewportMemberType.ChannelLabels, content)
        {
        }
    }
}

namespace Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding
{
    public sealed class SerialDecodingTableMemberHeaderViewModel : MemberHeaderViewModel
    {
        public SerialDecodingTableMemberHeaderViewModel(object content)
            : base(ViewportMemberType.SerialDecodingTable, content)
        {
        }
    }
}

namespace Velbebex.ViewModels.Viewports.UtilityViewports.VelbebexAi
{
    public sealed class VelbebexAiMemberHeaderViewModel : MemberHeaderViewModel
    {
        public VelbebexAiMemberHeaderViewModel(object content)
            : base(ViewportMemberType.VelbebexAi, content)
        {
        }
    }
}

namespace Velbebex.Services.EventPublishers
{
    /// <summary>A member header was grabbed at (X, Y) on screen.</summary>
    public sealed class ViewsGrabEvent
    {
        public ViewsGrabEvent(int x, int y, object grabbedObject, object grabbedWindow)
        {
            Location = new Velbebex.Common.Types.Drawing.Point(x, y);
            GrabbedObject = grabbedObject;
            GrabbedWindow = grabbedWindow;
        }

        public Velbebex.Common.Types.Drawing.Point Location { get; }

        public object GrabbedObject { get; }

        public object GrabbedWindow { get; }
    }

    /// <summary>A grabbed member header moved to (X, Y) on screen.</summary>
    public sealed class ViewsMoveEvent
    {
        public ViewsMoveEvent(int x, int y, object movedObject, object movedWindow)
        {
            Location = new Velbebex.Common.Types.Drawing.Point(x, y);
            MovedObject = movedObject;
            MovedWindow = movedWindow;
        }

        public Velbebex.Common.Types.Drawing.Point Location { get; }

        public object MovedObject { get; }

        public object MovedWindow { get; }
    }

    /// <summary>A grabbed member header was dropped at (X, Y) on screen.</summary>
    public sealed class ViewsDropEvent
    {
        public ViewsDropEvent(int x, int y, object toBeDocked)
        {
            Location = new Velbebex.Common.Types.Drawing.Point(x, y);
            ToBeDocked = toBeDocked;
        }

        public Velbebex.Common.Types.Drawing.Point Location { get; }

        public object ToBeDocked { get; }
    }

    /// <summary>Asks the window showing a grid to come to the front.</summary>
    public sealed class MakeViewTopmostEvent
    {
        public MakeViewTopmostEvent(object viewToBeMadeTopmost)
        {
            ViewToBeMadeTopmost = viewToBeMadeTopmost;
        }

        public object ViewToBeMadeTopmost { get; }
    }
}
