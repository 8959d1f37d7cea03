using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// ChannelHtPickupProbeModeView class for WPF usercontrol functionality
/// </summary>
internal sealed partial class ChannelHtPickupProbeModeView: UserControl
{
    /// <summary>
    /// Constructs an instance of the ChannelHtPickupProbeModeView WPF control
    /// </summary>
    public ChannelHtPickupProbeModeView()
    {
        // Loads the content defined in XAML; the control has no other setup.
        this.InitializeComponent();
    }
}
