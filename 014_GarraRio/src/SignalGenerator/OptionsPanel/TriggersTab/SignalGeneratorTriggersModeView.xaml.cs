/*
 * Code-behind with no behaviour of its own; the constructor just loads the XAML that defines the
 * control.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>
    /// Interaction logic for SignalGeneratorTriggersModeView.xaml
    /// </summary>
    internal sealed partial class SignalGeneratorTriggersModeView : UserControl
    {
        public SignalGeneratorTriggersModeView()
        {
            InitializeComponent();
        }
    }
}
