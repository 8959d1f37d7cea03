using System.Windows;
using Velbebex.Common.Types.Views;
using Velbebex.Interfaces.Viewports.Enums;
using GarraRio.Wpf.Viewports.Grid;

namespace Converters
{
    internal sealed class DockPositionRoutedEventArgs : RoutedEventArgs
    {
        private readonly DockPosition _viewportPosition;
        private readonly IMemberBodyPlacement _viewport;

        internal DockPositionRoutedEventArgs(RoutedEvent routedEvent, IMemberBodyPlacement viewport, DockPosition viewportPosition)
            : base(routedEvent)
        {
            _viewport = viewport;
            _viewportPosition = viewportPosition;
        }

        public DockPosition DockPosition => _viewportPosition;

        public new IMemberBodyPlacement Source => _viewport;
    }

    internal sealed class ViewportMemberRoutedEventArgs : RoutedEventArgs
    {
        private readonly ViewportMemberType _viewportMemberType;

        internal ViewportMemberRoutedEventArgs(RoutedEvent routedEvent, ViewportMemberType viewportMemberType)
            : base(routedEvent)
        {
            _viewportMemberType = viewportMemberType;
        }

        public ViewportMemberType ViewportMemberType => _viewportMemberType;
    }

    internal sealed class SplitterDragRoutedEventArgs : RoutedEventArgs
    {
        private readonly double _drag;
        private readonly ViewportGridSplitterView _splitterView;
        private readonly SplitterHandleState _handleState;

        internal SplitterDragRoutedEventArgs(RoutedEvent routedEvent, ViewportGridSplitterView splitter, double drag, SplitterHandleState handleState)
            : base(routedEvent)
        {
            _splitterView = splitter;
            _drag = drag;
            _handleState = handleState;
        }

        public double Offset => _drag;

        public ViewportGridSplitterView SplitterView => _splitterView;

        public SplitterHandleState HandleState => _handleState;
    }
}

namespace Converters
{
    internal sealed class DockRequestRegister : Velbebex.Helpers.Reactive.RequestRegister<IMemberBodyPlacement>;

    internal sealed class MemberRequestRegister : Velbebex.Helpers.Reactive.RequestRegister<IMemberBodyPlacement>;
}
