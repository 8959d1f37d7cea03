using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.ViewModels.Dialogs;
using MelnoZa.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.ComponentModel;

namespace NoiseVibrationHarshness.Views.Dialogs;

/// <summary>
/// Wizard window for calibrating vibration sensor sensitivity.
/// The ViewModel is injected via DI.
/// </summary>
public partial class CalibrationWizardView : Window
{
    public CalibrationWizardView(CalibrationWizardViewModel viewModel)
    {
        // DataContext is assigned before InitializeComponent, so XAML bindings resolve against the
        // view model from the start.
        DataContext = viewModel;
        InitializeComponent();
        // Closing at the view model's request also runs OnClosing, which stops the wizard.
        viewModel.CloseDialogRequest += (_,_) => Close();
    }

    public ChannelTag Channel => ((CalibrationWizardViewModel)DataContext).Channel;

    /// <summary>
    /// Sets the owner window for proper modal behavior and z-order.
    /// </summary>
    public void SetWin32Owner(System.Windows.Forms.IWin32Window owner)
    {
        new WindowInteropHelper(this).Owner = owner.Handle;
    }

    /// <summary>
    /// Updates the vibration signal quality display in the wizard.
    /// </summary>
    /// <param name="averageSignal">The average vibration signal level.</param>
    public void SetVibrationSignalQuality(double averageSignal)
    {
        ((CalibrationWizardViewModel)DataContext).SetVibrationSignalQuality(averageSignal);
    }

    /// <summary>
    /// Stop runs on every close path, before Closing is raised. It still runs if a Closing handler
    /// cancels.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        ((CalibrationWizardViewModel)DataContext).StopCommand.Execute(null);
        base.OnClosing(e);
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
