/*
 * Code-behind for the formula tab view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MathsChannels.ValidatingTabs;

internal sealed partial class MathsChannelFormulaView : UserControl
{
    public MathsChannelFormulaView()
    {
        InitializeComponent();
    }
}
