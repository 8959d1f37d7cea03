using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// ChannelInvertOptionView class for WPF usercontrol functionality
/// </summary>
internal sealed partial class ChannelInvertOptionView: UserControl
{
    /// <summary>
    /// Constructs an instance of the ChannelInvertOptionView WPF control
    /// </summary>
    public ChannelInvertOptionView()
    {
        // Builds the visual tree from XAML; nothing else is initialised here.
        this.InitializeComponent();
    }
}
