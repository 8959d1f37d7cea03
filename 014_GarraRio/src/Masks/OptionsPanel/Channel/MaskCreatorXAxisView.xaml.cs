/*
 * Code-behind for a WPF user control laid out entirely in XAML.
 */
namespace GarraRio.Wpf.Masks.OptionsPanel.Channel;

internal sealed partial class MaskCreatorXAxisView : global::System.Windows.Controls.UserControl {
    public MaskCreatorXAxisView() {
        // Loads the paired XAML markup into this control.
        this.InitializeComponent();
    }
}
