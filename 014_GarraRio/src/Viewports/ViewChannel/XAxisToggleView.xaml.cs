using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for XAxisToggleView.xaml
/// </summary>
internal sealed partial class XAxisToggleView : UserControl {
    /// <summary>
    /// Loads the XAML markup; its named elements are null until this call returns.
    /// </summary>
    public XAxisToggleView() {
        this.InitializeComponent();
    }
}
