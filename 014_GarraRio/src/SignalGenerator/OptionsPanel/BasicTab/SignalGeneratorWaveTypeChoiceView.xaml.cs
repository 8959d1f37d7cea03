/*
 * Code-behind that turns clicks reaching ButtonBase_OnClick into a ClosePopupRequest event for the
 * host.
 */
using System.Windows;
using System.Windows.Controls;


namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab;

/// <summary>Interaction logic for SignalGeneratorWaveTypeChoiceView.xaml</summary>
internal sealed partial class SignalGeneratorWaveTypeChoiceView : UserControl
{
    public event Action? ClosePopupRequest;

    public SignalGeneratorWaveTypeChoiceView()
    {
        InitializeComponent();
    }

    #region Event handling

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Marking the click handled stops it bubbling further up the visual tree.
        e.Handled = true;
        ClosePopupRequest?.Invoke();
    }

    #endregion
}
