/*
 * Code-behind for a toolbar user control; its constructor does nothing beyond loading the
 * XAML-defined content.
 */
namespace GarraRio.Wpf.Awg.ToolBar {
    
    
    internal sealed partial class AwgInteractionModeView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        public AwgInteractionModeView() {
            InitializeComponent();
        }
    }
}
