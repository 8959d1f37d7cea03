/*
 * Code-behind for the apply-and-close toolbar view, which only loads its markup.
 */
namespace GarraRio.Wpf.Masks.ToolBar
{
    internal sealed partial class MasksApplyAndCloseView
    {
        public MasksApplyAndCloseView()
        {
            InitializeComponent();
        }
    }
}
