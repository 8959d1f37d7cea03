/*
 * Code-behind for a tools-panel item derived from ToolsPanelPresenterItem. Its constructor loads
 * the XAML layout, then assigns a fixed resource identifier to the Rulers element.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for DeepMeasureToolsPanelView.xaml
    /// </summary>
    [SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable", Justification = "IDE generated code.")]
    internal sealed partial class DeepMeasureToolsPanelView : ToolsPanelPresenterItem
    {
        public DeepMeasureToolsPanelView()
        {
            // This creates the named elements from the XAML, so Rulers is null until it returns.
            this.InitializeComponent();

            // The element is named Rulers, while the view is named DeepMeasure, and every instance
            // receives the same constant.
            this.Rulers.LabelResourceId = "MenuSelectionToolSelectionShowRulersDialog";
        }
    }
}
