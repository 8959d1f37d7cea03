/*
 * Code-behind for a WPF user control; the constructor loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

internal sealed partial class InstrumentsToolView : UserControl
{
    public InstrumentsToolView()
    {
        InitializeComponent();
    }
}
