/*
 * Code-behind for a WPF user control; constructing it loads its XAML markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

internal sealed partial class DefaultSetupToolView : UserControl
{
    public DefaultSetupToolView()
    {
        InitializeComponent();
    }
}
