using System.Windows;
using GarraRio.Wpf.Helpers.Definitions;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// Interaction logic for ChannelNameView.xaml
/// </summary>
internal sealed partial class ChannelNameView
{
    /// <summary>
    /// Loads the XAML-defined content; this view has no other code-behind.
    /// </summary>
    public ChannelNameView()
    {
        InitializeComponent();
    }
}
