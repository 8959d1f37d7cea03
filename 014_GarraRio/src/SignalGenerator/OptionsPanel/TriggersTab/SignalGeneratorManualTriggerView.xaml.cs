/*
 * Code-behind that only constructs the control, leaving its layout and content to the XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>
    /// Interaction logic for SignalGeneratorManualTriggerView.xaml
    /// </summary>
    internal sealed partial class SignalGeneratorManualTriggerView : UserControl
    {
        public SignalGeneratorManualTriggerView()
        {
            // Loads the XAML markup that makes up this control.
            InitializeComponent();
        }
    }
}
