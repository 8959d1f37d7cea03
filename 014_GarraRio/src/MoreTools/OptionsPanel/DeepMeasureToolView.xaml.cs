/*
 * Code-behind for a WPF user control whose constructor loads its XAML layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

internal sealed partial class DeepMeasureToolView : UserControl
{
    public DeepMeasureToolView()
    {
        InitializeComponent();
    }
}
