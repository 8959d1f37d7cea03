/*
 * Code-behind for a WPF user control whose constructor builds its XAML layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

internal sealed partial class MathChannelsToolView : UserControl
{
    public MathChannelsToolView()
    {
        InitializeComponent();
    }
}
