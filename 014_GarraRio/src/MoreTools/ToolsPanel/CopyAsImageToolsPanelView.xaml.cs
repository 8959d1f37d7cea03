/*
 * Code-behind for a tools-panel item derived from ToolsPanelPresenterItem. Its constructor loads
 * the XAML layout, then assigns a fixed resource identifier to the CopyAsImage element.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for CopyAsImageToolsPanelView.xaml
    /// </summary>
    [SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable", Justification = "IDE generated code.")]
    internal sealed partial class CopyAsImageToolsPanelView : ToolsPanelPresenterItem
    {
        public CopyAsImageToolsPanelView()
        {
            // This must precede the next line because CopyAsImage is only created here from the
            // XAML and is null before it.
            this.InitializeComponent();

            // Every instance receives this same constant identifier.
            this.CopyAsImage.LabelResourceId = "MenuSelectionToolSelectionCopyButtonAsImage";
        }
    }
}
