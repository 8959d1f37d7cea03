/*
 * On each data context change, the earlier attachment is disposed. For an item view model,
 * AttachMethodUp links its PopupCloseEventSource to hiding FoundProbeButton's popup, and the
 * result is handed to ShouldDispose.
 */
using System.Windows.Controls;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;

namespace GarraRio.Wpf.Dialogs.ProbeMismatch;

internal sealed partial class ProbeMismatchItemView : UserControl
{
    private IDisposable? disposable;

    public ProbeMismatchItemView()
    {
        InitializeComponent();

        DataContextChanged += (s, e) =>
        {
            disposable?.Dispose();
            disposable = null;

            if (e.NewValue is ProbeMismatchItemViewModel vm)
            {
                disposable = vm.AttachMethodUp(() => vm.PopupCloseEventSource, _ => FoundProbeButton.HidePopup());
                vm.ShouldDispose(disposable);
            }
        };
    }
}
