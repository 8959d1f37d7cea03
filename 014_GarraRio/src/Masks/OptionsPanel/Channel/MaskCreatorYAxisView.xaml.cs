/*
 * Code-behind for a WPF user control with its content declared in XAML.
 */
namespace GarraRio.Wpf.Masks.OptionsPanel.Channel;

internal sealed partial class MaskCreatorYAxisView : global::System.Windows.Controls.UserControl {
    public MaskCreatorYAxisView() {
        // Builds this control's elements from its XAML markup.
        this.InitializeComponent();
    }
}
