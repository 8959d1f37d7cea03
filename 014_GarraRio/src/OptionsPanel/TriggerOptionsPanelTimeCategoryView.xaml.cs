/*
 * Code-behind for the trigger time category view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel;

internal sealed partial class TriggerOptionsPanelTimeCategoryView : UserControl
{

    public TriggerOptionsPanelTimeCategoryView()
    {
        InitializeComponent();
    }
}
