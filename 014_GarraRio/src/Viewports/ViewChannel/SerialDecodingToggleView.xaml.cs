/*
 * Code-behind for a UserControl with no logic of its own beyond loading its paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for SerialDecodingToggleView.xaml
/// </summary>
internal sealed partial class SerialDecodingToggleView : UserControl {
    public SerialDecodingToggleView() {
        this.InitializeComponent();
    }
}
