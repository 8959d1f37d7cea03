/*
 * A window whose bindings resolve against the given TirePanelViewModel, which is set as
 * DataContext before the XAML components load.
 */
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using System.Windows;

namespace NoiseVibrationHarshness.Gui.Powertrain.PowertrainEditor
{
    public partial class TireDialog : Window
    {
        public TireDialog(TirePanelViewModel model): base()
        {
            DataContext = model;
            InitializeComponent();
        }
    }
}
