/*
 * Holds no code beyond construction, so everything this choice control shows comes from its XAML
 * file.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>
    /// Interaction logic for SignalGeneratorExtTriggerTypeChoiceView.xaml
    /// </summary>
    internal sealed partial class SignalGeneratorExtTriggerTypeChoiceView : UserControl
    {
        public SignalGeneratorExtTriggerTypeChoiceView()
        {
            // Builds the visual tree from XAML; any element in it stays missing if this call is
            // removed.
            InitializeComponent();
        }
    }
}
