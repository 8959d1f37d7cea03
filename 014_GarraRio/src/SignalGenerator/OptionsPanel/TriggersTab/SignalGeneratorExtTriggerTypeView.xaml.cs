/*
 * Plain code-behind: constructing the control loads its XAML, and it adds no handlers or state.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.TriggersTab
{
    /// <summary>
    /// Interaction logic for SignalGeneratorExtTriggerTypeView.xaml
    /// </summary>
    internal sealed partial class SignalGeneratorExtTriggerTypeView : UserControl
    {
        public SignalGeneratorExtTriggerTypeView()
        {
            InitializeComponent();
        }
    }
}
