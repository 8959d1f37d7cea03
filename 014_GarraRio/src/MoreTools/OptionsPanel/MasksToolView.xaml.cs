/*
 * WPF user control code-behind that loads its XAML markup in the constructor.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

internal sealed partial class MasksToolView : UserControl
{
    public MasksToolView()
    {
        InitializeComponent();
    }
}
