/*
 * Code-behind that loads the view's layout and passes left clicks on the upper threshold text box
 * to a popup.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace GarraRio.Wpf.ChannelOptions.Probes;

/// <summary>
/// Interaction logic for ProbeKFactorView.xaml
/// </summary>
internal sealed partial class ProbeKFactorView : System.Windows.Controls.UserControl
{
    public ProbeKFactorView()
    {
        InitializeComponent();
    }

    private void ChannelProbeUpperThreshold_TextBox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The click stops routing only when OpenPopup returns true; otherwise the text box handles
        // it normally.
        e.Handled = UpperThresholdCalculator.OpenPopup();
    }
}
