/*
 * Dialog window for loading an audio file that closes itself when its view model raises
 * CloseRequested. It can also be owned by a Windows Forms window through that window's handle.
 */
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.ViewModels.Dialogs;
using System.Windows;
using System.Windows.Interop;


namespace NoiseVibrationHarshness.Views.Dialogs;

/// <summary>
/// Dialog for loading an audio file.
/// </summary>
public partial class LoadAudioFileView : Window
{
    public LoadAudioFileView(LoadAudioFileViewModel viewModel)
    {
        InitializeComponent();
        // The handler ignores its sender and arguments, so any CloseRequested raised by this view
        // model closes the window.
        viewModel.CloseRequested += OnCloseRequested;
        DataContext = viewModel;
    }

    public void SetWin32Owner(System.Windows.Forms.IWin32Window owner)
    {
        new WindowInteropHelper(this).Owner = owner.Handle;
    }

    private void OnCloseRequested(
        object sender, EventArgs e)
    {
        Close();
    }
}
