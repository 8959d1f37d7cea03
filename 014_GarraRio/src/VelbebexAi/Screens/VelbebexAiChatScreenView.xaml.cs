/*
 * Code-behind for a chat screen that scrolls the message list to each newly added agent message
 * and shows a popup under a username button. Subscribe hooks the view model's Messages collection
 * and stores the matching unhook action in a composite disposable. Clearing that disposable on
 * unload, or before resubscribing on a data-context change or reload, removes the earlier handler.
 * ShowPopup and Dispose share _popupWindow: a non-null value means a popup is open, and Dispose
 * unhooks its events, pops it down if it is still open, and resets the field.
 */
using GarraRio.Wpf.Controls.Resources;
using Converters;
using GarraRio.Wpf.Helpers.PopupService;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.PopupService;
using Velbebex.ViewModels.VelbebexAi.Messages;
using Velbebex.ViewModels.VelbebexAi.Screens;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace GarraRio.Wpf.VelbebexAi.Screens;

/// <summary>
/// Interaction logic for VelbebexAiChatScreenView.xaml
/// </summary>
internal sealed partial class VelbebexAiChatScreenView : UserControl
{
    /// <summary>
    /// Holds the unhook action for the current Messages subscription; Clear disposes it and empties
    /// the set, so the same instance is reused.
    /// </summary>
    private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

    /// <summary>
    /// Static, so both services are resolved once for the type and shared by every instance of this
    /// view.
    /// </summary>
    private static readonly IPopupService _popupService = VelbebexIoC.Default.Resolve<IPopupService>(VelbebexPropertyName.Full);
    private static readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>(VelbebexPropertyName.Full);

    /// <summary>
    /// Non-null only while a popup opened by this view is tracked; ShowPopup checks it to avoid
    /// opening a second popup.
    /// </summary>
    private GarraRio.Wpf.Helpers.PopupService.PopupWindow? _popupWindow;

    private VelbebexAiChatScreenViewModel? _viewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="VelbebexAiChatScreenView"/> class.
    /// </summary>
    public VelbebexAiChatScreenView()
    {
        InitializeComponent();

        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // After an unload cleared the subscription, loading again with an already known view model
        // hooks the collection again.
        if (_viewModel is not null)
        {
            Subscribe();
        }
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Any other data context, including null, is ignored and leaves the previous view model
        // and subscription in place.
        if (e.NewValue is not VelbebexAiChatScreenViewModel viewModel)
        {
            return;
        }

        _viewModel = viewModel;

        Subscribe();
    }

    private void Subscribe()
    {
        // Removes the handler from any earlier collection first, so the handler is not attached
        // twice.
        _compositeDisposable.Clear();

        // Captured in a local so the unhook action removes the handler from this exact collection,
        // even if _viewModel changes later.
        VelbebexAiChatScreenViewModel viewModel = _viewModel!;
        viewModel.Messages.CollectionChanged += MessagesCollectionChanged;

        _compositeDisposable.Add(
          Disposable.Create(() =>
          {
              viewModel.Messages.CollectionChanged -= MessagesCollectionChanged;
          }));
    }

    private void MessagesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Keeps the last agent message among the added items, so adding [user, agentA, agentB]
        // scrolls to agentB. A reset, a removal or a batch without agent messages leaves it null.
        AgentMessageViewModel? newMessage = null;

        if (e.NewItems is not null)
        {
            foreach (var item in e.NewItems)
            {
                AgentMessageViewModel? candidate = item as AgentMessageViewModel;
                if (candidate is not null)
                {
                    newMessage = candidate;
                }
            }
        }

        if (newMessage is null)
        {
            return;
        }

        // Deferred to Loaded priority so the new item's container exists and layout has run before
        // it is measured.
        Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
        {
            MessagesList.UpdateLayout();

            if (MessagesList.ItemContainerGenerator.ContainerFromItem(newMessage) is not FrameworkElement container)
            {
                return;
            }

            Visual scrollViewerContent = (Visual)MessagesScroll.Content;
            // The item's top offset within the scroll content; scrolling to it puts the item's top
            // edge at the top of the viewport.
            Point itemPositionInScrollViewer = container.TransformToAncestor(scrollViewerContent).Transform(new Point(0, 0));

            MessagesScroll.ScrollToVerticalOffset(itemPositionInScrollViewer.Y);
        }));
    }

    private void OnUnloaded(object? sender, RoutedEventArgs e)
    {
        // Closes any open popup before the collection subscription is dropped.
        Dispose(sender, e);

        _compositeDisposable.Clear();
    }

    private void ShowPopup()
    {
        if (_popupWindow is not null)
        {
            return;
        }

        // The popup content uses the same data context as this view.
        PopupContent.DataContext = DataContext;

        IPopupSettings popupSettings = new PopupPropertySettings()
        {
            HasTitleBar = false,
            CanPopOut = false,
            ShowInitiallyAsPoppedOut = true,
            Positions = new List<IPopupPosition>()
          {
              new PopupPosition(new PopupParent(UsernameButton), margin: 0)
              {
                  // Places the popup's top edge against the button's bottom edge, with zero
                  // margin.
                  ParentRelation = PopupRelation.Bottom,
                  ChildRelation = PopupRelation.Top
              }
          }
        };

        _popupWindow = _popupService.ShowPopupWindow(PopupContent, popupSettings) as GarraRio.Wpf.Helpers.PopupService.PopupWindow;

        // If the service returns another window type, nothing is tracked and no handlers are
        // attached.
        if (_popupWindow is null)
        {
            return;
        }

        _popupWindow.KeyDown += PopupItem_KeyDown;
        _popupWindow.Deactivated += Dispose;
    }

    private void PopupItem_KeyDown(object sender, KeyEventArgs e)
    {
        Key key = e.Key;
        // Enter and Escape both close the popup.
        if (key == Key.Enter)
        {
            Dispose(sender, e);
        }
        else if (key == Key.Escape)
        {
            Dispose(sender, e);
        }
    }

    private void Dispose(object? sender, EventArgs? e)
    {
        if (_popupWindow is null)
        {
            return;
        }

        // Detaches both handlers so this view stops reacting to the window once it has been
        // dismissed.
        _popupWindow.Deactivated -= Dispose;
        _popupWindow.KeyDown -= PopupItem_KeyDown;

        // Skips PopDown for a window that has already closed.
        if (!_popupWindow.IsClosed)
        {
            _popupService.PopDown(_popupWindow!);
        }

        // Resetting the field lets ShowPopup open a new popup next time.
        _popupWindow = null;
    }

    private void ShowPopup_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        ShowPopup();
    }
}
