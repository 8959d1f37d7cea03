/*
 * Code-behind for a XAML-defined WPF user control with no added logic.
 */
namespace GarraRio.Wpf.Masks.OptionsPanel.Channel;

internal sealed partial class MaskCreatorSourceView : global::System.Windows.Controls.UserControl {
    public MaskCreatorSourceView() {
        // Builds the element tree declared in the paired XAML.
        this.InitializeComponent();
    }
}
