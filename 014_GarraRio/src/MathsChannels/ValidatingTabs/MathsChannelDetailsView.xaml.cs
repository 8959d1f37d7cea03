/*
 * Code-behind for the details tab view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MathsChannels.ValidatingTabs;

internal sealed partial class MathsChannelDetailsView : UserControl
{
    public MathsChannelDetailsView()
    {
        InitializeComponent();
    }
}
