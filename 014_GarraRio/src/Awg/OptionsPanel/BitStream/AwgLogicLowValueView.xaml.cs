/*
 * Code-behind for a XAML user control that only loads its markup-defined content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.BitStream;

internal sealed partial class AwgLogicLowValueView : UserControl
{
    public AwgLogicLowValueView()
    {
        InitializeComponent();
    }
}
