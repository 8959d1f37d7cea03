/*
 * Code-behind for a toolbar user control whose constructor only loads its XAML-defined content.
 */
namespace GarraRio.Wpf.Awg.ToolBar {
    
    
    internal sealed partial class AwgImportView : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        public AwgImportView() {
            InitializeComponent();
        }
    }
}
