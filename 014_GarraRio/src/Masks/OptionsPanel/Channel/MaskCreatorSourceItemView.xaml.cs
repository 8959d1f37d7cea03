/*
 * Code-behind for a WPF user control whose content is declared in XAML.
 */
namespace GarraRio.Wpf.Masks.OptionsPanel.Channel;

internal sealed partial class MaskCreatorSourceItemView : global::System.Windows.Controls.UserControl {
    public MaskCreatorSourceItemView() {
        // Loads the XAML markup and builds the control's elements.
        this.InitializeComponent();
    }
}
