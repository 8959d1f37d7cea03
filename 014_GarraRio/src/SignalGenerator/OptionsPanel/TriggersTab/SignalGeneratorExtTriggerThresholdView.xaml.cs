/*
 * Code-behind with no logic of its own; the constructor only loads the markup that defines this
 * control's content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>
    /// Interaction logic for SignalGeneratorExtTriggerThresholdView.xaml
    /// </summary>
    internal sealed partial class SignalGeneratorExtTriggerThresholdView : UserControl
    {
        public SignalGeneratorExtTriggerThresholdView()
        {
            InitializeComponent();
        }
    }
}
