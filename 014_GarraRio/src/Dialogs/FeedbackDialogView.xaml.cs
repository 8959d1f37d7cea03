/*
 * Shows a feedback dialog bound to its view model and closes itself when the view model signals it
 * is disposing. Dismissing the dialog instead runs the view model's DialogClosedCommand.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Feedback;

namespace GarraRio.Wpf.Dialogs;

internal sealed partial class FeedbackDialogView
{
    #region Fields

    FeedbackDialogViewModel mViewModel;

    bool mClosed;

    readonly CompositeDisposable mDisposables = new();

    readonly ISynchronizer mSynchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("");

    #endregion

    #region Constructors

    public FeedbackDialogView(FeedbackDialogViewModel viewModel)
    {
        this.InitializeComponent();

        mViewModel = viewModel;
        // Disposing notices are moved onto the main scheduler so that Close runs on the UI thread.
        mDisposables.Add(mViewModel.WhenDisposing
                                   .ObserveOn(mSynchronizer.MainScheduler)
                                   .Subscribe(OnViewModelDisposing));
        DataContext = mViewModel;
    }

    #endregion

    void OnViewModelDisposing(IDisposable disposing) => CloseDialog();

    void CloseDialog()
    {
        // Makes closing idempotent if disposing is signalled more than once.
        if (mClosed) return;
        mClosed = true;

        DialogResult = true;
        Close();
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();
        // Tells the view model that the user dismissed the dialog.
        mViewModel.DialogClosedCommand.Execute(null);
    }
}
