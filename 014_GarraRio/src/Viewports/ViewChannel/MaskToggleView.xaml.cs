using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for MaskToggleView.xaml
/// </summary>
internal sealed partial class MaskToggleView : UserControl {
    /// <summary>
    /// Any code added here must follow InitializeComponent; named XAML elements are null before it.
    /// </summary>
    public MaskToggleView() {
        this.InitializeComponent();
    }
}
