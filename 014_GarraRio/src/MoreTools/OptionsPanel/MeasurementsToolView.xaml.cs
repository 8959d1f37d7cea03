/*
 * WPF user control code-behind; constructing it loads the control's XAML content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

internal sealed partial class MeasurementsToolView : UserControl
{
    public MeasurementsToolView()
    {
        InitializeComponent();
    }
}
