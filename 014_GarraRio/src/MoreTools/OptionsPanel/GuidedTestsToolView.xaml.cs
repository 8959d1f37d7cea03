/*
 * Code-behind for a WPF user control that loads its XAML when constructed.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

internal sealed partial class GuidedTestsToolView : UserControl
{
    public GuidedTestsToolView()
    {
        InitializeComponent();
    }
}
