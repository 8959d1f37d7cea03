/*
 * Code-behind for a user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.Overvoltage;

/// <summary>
/// Interaction logic for ChannelOvervoltageTripItemView.xaml
/// </summary>
internal sealed partial class ChannelOvervoltageTripItemView : UserControl
{
    public ChannelOvervoltageTripItemView()
    {
        InitializeComponent();
    }
}
