/*
 * WPF user control whose only logic is loading its XAML layout on construction.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

internal sealed partial class HelpToolView : UserControl
{
    public HelpToolView()
    {
        InitializeComponent();
    }
}
