/*
 * Code-behind for a trigger option control; it adds no behaviour and only builds the element tree
 * declared in its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>
    /// Interaction logic for SignalGeneratorCyclesPerTriggerView.xaml
    /// </summary>
    internal sealed partial class SignalGeneratorCyclesPerTriggerView : UserControl
    {
        public SignalGeneratorCyclesPerTriggerView()
        {
            InitializeComponent();
        }
    }
}
