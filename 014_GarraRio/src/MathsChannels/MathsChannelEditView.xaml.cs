/*
 * Code-behind for the channel edit view; it only loads its XAML.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.MathsChannels;

internal sealed partial class MathsChannelEditView : UserControl
{
    private void OnItemClicked(object sender, MouseButtonEventArgs e)
    {
    }

    public MathsChannelEditView()
    {
        InitializeComponent();
    }
}
