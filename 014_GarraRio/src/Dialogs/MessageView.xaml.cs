/*
 * Shows a message window whose text comes from a MultiBinding: a localized format string plus one
 * argument, passed through StringFormatConverter. The window closes when the view model's
 * MessageDismissed becomes true or the close button is clicked. It recentres itself over its owner
 * whenever its rendered size changes.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Converters;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.WPF.Extensions;
using Velbebex.ViewModels.Dialogs;

namespace GarraRio.Wpf.Dialogs;

internal sealed partial class MessageView
{
    #region Fields

    readonly IDisposable mAttachment;

    readonly MessageViewModel mViewModel;

    #endregion

    #region Constructors

    public MessageView(MessageViewModel viewModel)
    {
        mViewModel = viewModel;
        InitializeComponent();
        DataContext = mViewModel;
        {
            MultiBinding MessageTextBindings = null;
            // With no Arg1, the format comes from this view's localized MainContent and
            // MessageText is the argument, so a format "Error: {0}" with MessageText "Disk full"
            // shows "Error: Disk full".
            if (mViewModel.Arg1 is null)
            {
                Binding IntermediaryBinding = new("MainContent")
                                              { Source = new LocalizedData(nameof(MessageView)) };

                Binding MsgTextBinding =
                    new Binding(ExpressionExtensions.GetPropertyNameFromExpression(
                                    () => mViewModel.MessageText))
                    { Source = mViewModel, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

                MessageTextBindings = new MultiBinding();
                MessageTextBindings.Bindings.Add(IntermediaryBinding);
                MessageTextBindings.Bindings.Add(MsgTextBinding);
            }
            else
            {
                // With Arg1 set, MessageText is the localization key whose MainContent supplies
                // the format, and Arg1 fills it. Arg1 must be a string, or the converter yields
                // null.
                Binding IntermediaryBinding = new("MainContent")
                                              {
                                                  Source = new LocalizedData(mViewModel.MessageText)
                                              };
                MessageTextBindings = new MultiBinding();
                MessageTextBindings.Bindings.Add(IntermediaryBinding);

                Binding MsgTextBinding = new(
                                           ExpressionExtensions
                                              .GetPropertyNameFromExpression(() => mViewModel.Arg1))
                {
                    Source              = mViewModel, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };
                MessageTextBindings.Bindings.Add(MsgTextBinding);
            }

            MessageTextBindings.Converter = new StringFormatConverter();
            MessageTxt.SetBinding(System.Windows.Controls.TextBlock.TextProperty, MessageTextBindings);
            var MsgTextBindingExp =
                System.Windows.Data.BindingOperations.GetBindingExpressionBase(
                    MessageTxt, System.Windows.Controls.TextBlock.TextProperty);
            // Forces the text to refresh at once from the current sources.
            if (MsgTextBindingExp is not null) { MsgTextBindingExp.UpdateTarget(); }
        }

        // Watches MessageDismissed so that setting it from the view model closes the window; the
        // handle is disposed on close.
        mAttachment = mViewModel.AttachMethodUp(() => mViewModel.MessageDismissed, OnMessageDismissed);
    }

    #endregion

    void OnCloseClick(object sender, RoutedEventArgs e) => OnMessageDismissed(true);

    void OnMessageDismissed(bool dismissed)
    {
        // Only a true value closes the window; false notifications are ignored.
        if (!dismissed) return;
        mViewModel.MessageDismissed = true;
        mAttachment.Dispose();
        Close();
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
        if (Owner is null) return;
        // Centres the window using the new size, so an owner at Top 100 and height 600 with a
        // window height of 200 gives Top 300.
        Top  = Owner.Top + ((Owner.ActualHeight - sizeInfo.NewSize.Height) / 2);
        Left = Owner.Left + ((Owner.ActualWidth - sizeInfo.NewSize.Width) / 2);
    }

    protected override void OnDismiss() => Close();
}
