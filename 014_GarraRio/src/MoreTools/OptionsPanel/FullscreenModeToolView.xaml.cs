/*
 * WPF user control code-behind whose constructor builds the UI from XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

internal sealed partial class FullscreenModeToolView : UserControl
{
    public FullscreenModeToolView()
    {
        InitializeComponent();
    }
}
