/*
 * Shows a feedback popup anchored under the thumbs-up button after an up vote, and lets the user
 * store a comment. A click runs UpVote, then ShowPopup opens the popup through the shared service
 * and records it in popupWindow, which blocks a second popup while set. Deactivation, Escape, Tab,
 * storing a comment or unloading all route to ClosePopup. ClosePopup unhooks the handlers, pops
 * the window down if needed and clears the field.
 */
using Converters;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;
using System.Windows.Controls;
using System.Windows.Input;
using VelbebexIoC = Velbebex.MVVM.IoC.VelbebexIoC;

namespace GarraRio.Wpf.VelbebexAi.Messages;

/// <summary>
/// Interaction logic for ThumbsUpView.xaml
/// </summary>
internal sealed partial class ThumbsUpView : UserControl
{
    /// <summary>
    /// Static field, so all instances use one service resolved when the type is first initialized.
    /// </summary>
    private static readonly IPopupService popupService = VelbebexIoC.Default.Resolve<IPopupService>("Velbebex.Services.PopupService.PopupService");

    /// <summary>
    /// Set only between a successful ShowPopup and the next ClosePopup.
    /// </summary>
    private PopupWindow? popupWindow;

    public ThumbsUpView()
    {
        InitializeComponent();
        Unloaded += OnUnloaded;
    }

    private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e) => ClosePopup(sender, e);

    private bool ShowPopup()
    {
        if (popupWindow != null)
        {
            return false;
        }

        // The popup content shares this control's view model, so the feedback text and commands
        // bind to it.
        PopupContent.DataContext = DataContext;

        if (popupService.ShowPopupWindow(PopupContent,
            new PopupPropertySettings
            {
                HasTitleBar = false,
                CanPopOut = false,
                ShowInitiallyAsPoppedOut = true,
                Positions = [
                    new PopupPosition(new PopupParent(ThumbsUpButton), false)
                    {
                        // Anchors the popup's top-left to the button's bottom-left, placing it
                        // just below the button.
                        ParentRelation = PopupRelation.BottomLeft,
                        ChildRelation = PopupRelation.TopLeft
                    }
                ]
            }) is PopupWindow popup)
        {
            popupWindow = popup;
            popupWindow.DataContext = DataContext;
            // Losing activation, for example by clicking outside the popup, closes it.
            popupWindow.Deactivated += ClosePopup;
            popupWindow.KeyDown += ClosePopupOnKeyDown;
            return true;
        }

        return false;
    }

    private void ClosePopupOnKeyDown(object sender, KeyEventArgs e)
    {
        var key = e.Key;

        switch (key)
        {
            case Key.Escape:
            case Key.Tab:
                ClosePopup(sender, e);
                break;
        }
    }

    private void ClosePopup(object? sender, System.EventArgs e)
    {
        if (popupWindow != null)
        {
            popupWindow.Deactivated -= ClosePopup;
            popupWindow.KeyDown -= ClosePopupOnKeyDown;

            // PopDown is skipped for a window that has already closed.
            if (!popupWindow.IsClosed)
            {
                popupService.PopDown(popupWindow);
            }

            // Clearing both lets the next click open a fresh popup with a freshly set DataContext.
            PopupContent.DataContext = null;
            popupWindow = null;
        }
    }

    private void OnThumbsUpClicked(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is Velbebex.ViewModels.VelbebexAi.Messages.ThumbsUpViewModel viewModel)
        {
            if (viewModel.UpVote.CanExecute(null))
            {
                viewModel.UpVote.Execute(null);
            }
        }

        // Handled is true only when a new popup opened; otherwise the mouse event continues
        // routing.
        e.Handled = ShowPopup();
    }

    // Update the comment TextBox binding so that the text is captured before storing the comment
    private void OnStoreComment(object sender, MouseButtonEventArgs e)
    {
        var bindingExpression = FeedbackTextBox.GetBindingExpression(TextBox.TextProperty);
        bindingExpression?.UpdateSource();

        if (DataContext is Velbebex.ViewModels.VelbebexAi.Messages.ThumbsUpViewModel viewModel)
        {
            if (viewModel.SubmitComment.CanExecute(null))
            {
                viewModel.SubmitComment.Execute(null);
            }
        }

        // Closes the popup whether or not SubmitComment was able to run.
        ClosePopup(sender, e);
        e.Handled = true;
    }

    private void ClosePopup() => ClosePopup(null, System.EventArgs.Empty);
}
