/*
 * Shows one viewport of the grid: a headers panel and a bodies panel kept in step with the view
 * model's MemberHeaders collection, plus read-only Location and Span properties copied from the
 * view model. A member's header view is either taken from a pending grab or dock request in a
 * shared register, or created from the header view model's concrete type. Drag events from the
 * publisher (grab, move, drop) are passed to Overlay. Overlay's dock and hover events are turned
 * into DockCommand and HoverCommand calls. Subscriptions are held in one composite and ended when
 * the data context changes or the view model is disposed.
 */
using System;

using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Base;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.Viewports;
using Velbebex.ViewModels.Viewports.GraphMember;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports.Awg;
using Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels;
using Velbebex.ViewModels.Viewports.UtilityViewports.ConnectDetect;
using Velbebex.ViewModels.Viewports.UtilityViewports.Masks;
using Velbebex.ViewModels.Viewports.UtilityViewports.Measurements;
using Velbebex.ViewModels.Viewports.UtilityViewports.Notes;
using Velbebex.ViewModels.Viewports.UtilityViewports.VelbebexAi;
using Velbebex.ViewModels.Viewports.UtilityViewports.SerialDecoding;
using Velbebex.ViewModels.Viewports.UtilityViewports.WaveformNavigator;

using GarraRio.Wpf.Controls;

using Converters;

using Point = Velbebex.Common.Types.Drawing.Point;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.Wpf.Viewports.Grid
{
    /// <summary>
    /// Interaction logic for ViewportView.xaml
    /// </summary>
    internal sealed partial class ViewportView : UserControl
    {
        /// <summary>
        /// The current data context if it is a ViewportViewModel, otherwise null; replaced on every
        /// DataContextChanged.
        /// </summary>
        private ViewportViewModel? _viewModel;

        /// <summary>
        /// Static, so the synchronizer and both request registers below are shared by every
        /// ViewportView instance.
        /// </summary>
        private static readonly ISynchronizer           _synchronizer   = VelbebexIoC.Default.Resolve<ISynchronizer         >("Common"           );
        private readonly        IEventPublisher         _eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher       >("VelbebexOscilloscope");
        /// <summary>
        /// Holds the property links, publisher subscriptions and the disposing subscription for the
        /// current view model, so they can all be ended with one Clear.
        /// </summary>
        private readonly        CompositeDisposable     _compositeSubscriptions = [];
        /// <summary>
        /// A pending Request whose MemberId matches is reused by whichever viewport attaches that
        /// member first, and Complete is then called on the register.
        /// </summary>
        private static readonly MemberRequestRegister?  _headerGrabWindow       = VelbebexIoC.Default.Resolve<MemberRequestRegister >("Common"           );
        private static readonly DockRequestRegister?    _videoWindow            = VelbebexIoC.Default.Resolve<DockRequestRegister   >("Common"           );

        /// <summary>
        /// Read-only key; outside code can read Span, but only this class can set it, through the
        /// key.
        /// </summary>
        public static readonly DependencyPropertyKey SpanPropertyKey = DependencyProperty.RegisterReadOnly
        (
            Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportView>(_ => _.Span),
            typeof(Size),
            typeof(ViewportView),
            new PropertyMetadata(Size.Empty)
        );
        public static readonly DependencyPropertyKey LocationPropertyKey = DependencyProperty.RegisterReadOnly
        (
            Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportView>(_ => _.Location),
            typeof(Point),
            typeof(ViewportView),
            new PropertyMetadata(Point.Empty)
        );
        /// <summary>
        /// Reads the value stored under the key's public DependencyProperty; it stays Size.Empty
        /// until a view model is attached.
        /// </summary>
        public Size Span => (Size)GetValue(SpanPropertyKey.DependencyProperty);
        public Point Location => (Point)GetValue(LocationPropertyKey.DependencyProperty);

        public ViewportView()
        {
            InitializeComponent();

            // All wiring happens per data context, so the constructor only hooks the change event.
            DataContextChanged += OnDataContextChanged;
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Detaching must run while _viewModel still holds the old view model, or its
            // CollectionChanged handler could not be removed.
            UnAttachViewportEvents();
            _viewModel = args.NewValue as ViewportViewModel;
            AttachViewModelEvents();
            AttachViewportEvents();
        }

        private void AttachViewModelEvents()
        {
            if (_viewModel == null) return;
            _viewModel.MemberHeaders.CollectionChanged += ViewModel_MemberHeaders_CollectionChanged;

            // Iterates a copy, so headers present before the handler was hooked are attached
            // without enumerating the live collection.
            foreach (MemberHeaderViewModel memberHeader in _viewModel.MemberHeaders.ToArray())
            {
                AttachMemberHeader(memberHeader);
            }

            // Sets the current value at once; the link made with AttachMethodUp is given
            // SetViewportLocation for this property.
            this.SetValue(LocationPropertyKey, _viewModel.Location);

            _compositeSubscriptions
                .Add
                (
                    _viewModel.AttachMethodUp
                    (
                        () => _viewModel.Location, SetViewportLocation
                    )
                );
            this.SetValue(SpanPropertyKey, _viewModel.Span);

            _compositeSubscriptions
                .Add
                (
                    _viewModel.AttachMethodUp
                    (
                        () => _viewModel.Span, SetViewportSpan
                    )
                );
        }

        /// <summary>
        /// Clears handlers and subscriptions but leaves the panels' children in place.
        /// </summary>
        private void UnAttachViewportEvents()
        {
            Overlay.DockPositionChanged     -=  OverlayDockPositionChanged;
            Overlay.ViewportMemberChanged   -=  OverlayViewportMemberChanged;

            // CompositeDisposable.Clear disposes every item yet keeps the composite usable, so the
            // next attach can add to it again.
            _compositeSubscriptions.Clear();

            if (_viewModel == null) return;
            _viewModel.MemberHeaders.CollectionChanged -= ViewModel_MemberHeaders_CollectionChanged;
        }

        private void ViewModel_MemberHeaders_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
        {
            // Collection changes may arrive on any thread, but the panels are UI elements and must
            // be changed on the main thread.
            _synchronizer.InvokeOnMainThread(() =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (MemberHeaderViewModel memberHeader in args.NewItems!.OfType<MemberHeaderViewModel>())
                        {
                            AttachMemberHeader(memberHeader);
                        }
                        break;

                    // Reset carries no old items, so both panels are emptied outright.
                    case NotifyCollectionChangedAction.Reset:
                        HeadersPanel.Children.Clear();
                        BodiesPanel .Children.Clear();
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        foreach (MemberHeaderViewModel memberHeader in args.OldItems!.OfType<MemberHeaderViewModel>())
                        {
                            DetachMemberHeader(memberHeader);
                        }
                        break;

                    // Replace and Move leave the panels as they are.
                    case NotifyCollectionChangedAction.Replace:
                    case NotifyCollectionChangedAction.Move:
                    default:
                        return;
                }
            });
        }

        /// <summary>
        /// Picks one placement for the member and, if it is a UIElement, adds it to HeadersPanel
        /// and its BodyView to BodiesPanel in the same step, keeping the two panels aligned.
        /// </summary>
        private void AttachMemberHeader(MemberHeaderViewModel memberHeader)
        {
            IMemberBodyPlacement? header = null;

            // A grabbed header whose MemberId matches is put back in place rather than a new view
            // being built.
            if (_headerGrabWindow?.Request != null &&
                _headerGrabWindow.Request.MemberId.Equals(memberHeader.MemberId))
            {
                header          = _headerGrabWindow.Request;
                _headerGrabWindow.Complete();
            }
            else if
            (   _videoWindow is
                {
                    Request: {} dockRequest
                } &&
                dockRequest.MemberId.Equals(memberHeader.MemberId)
            )
            {
                header = dockRequest;
                _videoWindow.Complete();
            }
            else
            {
                // Each header view model type maps to its own view; an unmatched type gives null
                // and nothing is added.
                header = memberHeader switch
                {
                    GraphMemberHeaderViewModel          graphMemberHeader           => new GraphMemberHeaderView          (graphMemberHeader              ),
                    ThumbnailViewerMemberHeaderViewModel thumbnailViewerMemberHeader=> new ThumbnailViewerMemberHeaderView(thumbnailViewerMemberHeader     ),
                    NotesMemberHeaderViewModel          notesMemberHeader           => new NotesMemberHeaderView          (notesMemberHeader              ),
                    ConnectDetectMemberHeaderViewModel  connectDetectMemberHeader   => new ConnectDetectMemberHeaderView  (connectDetectMemberHeader      ),
                    MeasurementsMemberHeaderViewModel   measurementsMemberHeader    => new MeasurementsMemberHeaderView   (measurementsMemberHeader       ),
                    MainViewportGridHeaderViewModel     mainViewportMemberHeader    => new MemberHeaderView2              (mainViewportMemberHeader       ),
                    ChannelLabelsMemberHeaderViewModel  channelLabelMemberHeader    => new ChannelLabelsMemberHeaderView  (channelLabelMemberHeader       ),
                    SerialDecodingTableMemberHeaderViewModel serialDecodingTableMemberHeader => new SerialDecodingTableMemberHeaderView(serialDecodingTableMemberHeader),
                    AwgMemberHeaderViewModel            awgMemberHeader             => new AwgMemberHeaderView            (awgMemberHeader                ),
                    MasksMemberHeaderViewModel          masksMemberHeader           => new MasksMemberHeaderView          (masksMemberHeader              ),
                    VelbebexAiMemberHeaderViewModel         velbebexAiMemberHeader          => new VelbebexAiMemberHeaderView         (velbebexAiMemberHeader             ),
                    _                                                               => null,
                };
            }

            if (header != null)
            {
                if (header is UIElement uiElement)
                {
                    HeadersPanel.Children   .Add(uiElement);
                    // The cast throws if BodyView is not a UIElement.
                    BodiesPanel .Children   .Add((UIElement)header.BodyView);
                }
            }
        }

        /// <summary>
        /// Removes a member's header and body; while either register has a pending request, only
        /// that request's placement is checked and the method returns without searching the panel.
        /// </summary>
        private void DetachMemberHeader(MemberHeaderViewModel memberHeader)
        {
            // The null-forgiving use assumes the register was resolved; a null register throws
            // here.
            if (_headerGrabWindow!.Request != null)
            {
                var request = _headerGrabWindow.Request;
                if (memberHeader.MemberId.Equals(request.MemberId))
                {
                    HeadersPanel.Children.Remove(request as UIElement);
                    BodiesPanel .Children.Remove((UIElement)request.BodyView);
                }

                return;
            }

            if (_videoWindow!.Request != null)
            {
                var request = _videoWindow.Request;
                if (memberHeader.MemberId.Equals(request.MemberId))
                {
                    HeadersPanel.Children.Remove(request as UIElement);
                    BodiesPanel .Children.Remove((UIElement)request.BodyView);
                }

                return;
            }

            // Without a pending request, the header is found by MemberId among the panel's
            // children; non-placement children are skipped.
            foreach (var child in HeadersPanel.Children)
            {
                if (child is not IMemberBodyPlacement { } viewportMemberHeader) continue;

                if
                (   viewportMemberHeader.MemberId.Equals(memberHeader.MemberId)
                )
                {
                    HeadersPanel.Children.Remove(        viewportMemberHeader as UIElement);
                    BodiesPanel .Children.Remove((UIElement)viewportMemberHeader.BodyView );

                    // Returning right after removal ends the enumeration, since continuing over a
                    // changed Children collection would throw.
                    return;
                }
            }
        }

        /// <summary>
        /// Adds the publisher subscriptions to the same composite as the property links, so one
        /// Clear ends them all.
        /// </summary>
        private void AttachViewportEvents()
        {
            _compositeSubscriptions.Add(_eventPublisher.GetEvent<ViewsGrabEvent>().Subscribe(ViewsGrab      ));
            _compositeSubscriptions.Add(_eventPublisher.GetEvent<ViewsMoveEvent>().Subscribe(ViewsMove      ));
            _compositeSubscriptions.Add(_eventPublisher.GetEvent<ViewsDropEvent>().Subscribe(ViewsDrop      ));

            Overlay.DockPositionChanged     +=  OverlayDockPositionChanged;
            Overlay.ViewportMemberChanged   +=  OverlayViewportMemberChanged;

            if (_viewModel != null)
            {
                // Disposal notices are moved to the main scheduler before detaching; the cast
                // throws if the view model does not derive from the MVVM Disposable base.
                _compositeSubscriptions
                    .Add
                    (
                        ((Velbebex.MVVM.Base.Disposable)_viewModel).WhenDisposing.ObserveOn(_synchronizer.MainScheduler)
                            .Subscribe(ViewModel_Disposing)
                    );
            }
        }

        /// <summary>
        /// Ignored when docking is disabled or no source placement is given; otherwise the source
        /// is arranged and a request for its MemberId and the chosen position is sent to
        /// DockCommand.
        /// </summary>
        private void OverlayDockPositionChanged(object sender, DockPositionRoutedEventArgs args)
        {
            if (!_viewModel!.IsDockingEnabled || args?.Source == null) return;

            args.Source.Arrange();

            var dockingRequest  = new DockingRequest(args.Source.MemberId, args.DockPosition);

            _viewModel.DockCommand.Execute(dockingRequest);
        }

        /// <summary>
        /// Passes the hovered member type straight to the view model; this assumes a view model is
        /// attached.
        /// </summary>
        private void OverlayViewportMemberChanged(object sender, ViewportMemberRoutedEventArgs args)
        {
            _viewModel!.HoverCommand.Execute(args.ViewportMemberType);
        }

        /// <summary>
        /// Grab and move both update the overlay with the pointer location, the dragged placement
        /// and its window, either of which may be null after the casts.
        /// </summary>
        private void ViewsGrab(ViewsGrabEvent args)
        {
            Overlay.UpdateOverlay(args.Location, args.GrabbedObject as IMemberBodyPlacement, args.GrabbedWindow as Window);
        }

        private void ViewsMove(ViewsMoveEvent args)
        {
            Overlay.UpdateOverlay(args.Location, args.MovedObject as IMemberBodyPlacement, args.MovedWindow as Window);
        }

        /// <summary>
        /// A drop only refreshes the overlay for the placement to be docked.
        /// </summary>
        private void ViewsDrop(ViewsDropEvent args)
        {
            Overlay.RefreshOverlay(args.ToBeDocked as IMemberBodyPlacement);
        }

        private void SetViewportSpan(Size size)              => SetValue(SpanPropertyKey,    size);
        private void SetViewportLocation(Point point)        => SetValue(LocationPropertyKey,point);

        /// <summary>
        /// Stops overlay handling and ends every composite subscription; the MemberHeaders handler
        /// is removed only on the next data context change.
        /// </summary>
        private void ViewModel_Disposing(IDisposable sender)
        {
            Overlay.DockPositionChanged     -=  OverlayDockPositionChanged;
            Overlay.ViewportMemberChanged   -=  OverlayViewportMemberChanged;

            _compositeSubscriptions.Clear();
        }
    }
}
