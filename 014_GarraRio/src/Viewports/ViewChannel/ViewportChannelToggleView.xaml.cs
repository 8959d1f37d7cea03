/*
 * Code-behind for a UserControl that only loads its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for ViewportChannelToggleView.xaml
/// </summary>
internal sealed partial class ViewportChannelToggleView : UserControl {
    public ViewportChannelToggleView() {
        // Without this call, the elements declared in the markup would not be created.
        this.InitializeComponent();
    }
}
