/*
 * Code-behind for the range tab view; it only loads its XAML.
 */
namespace GarraRio.Wpf.MathsChannels.ValidatingTabs;

internal sealed partial class MathsChannelRangeView
{
    public MathsChannelRangeView()
    {
        InitializeComponent();
    }

}
