/*
 * Code-behind for the export toolbar view, which only loads its markup.
 */
namespace GarraRio.Wpf.Masks.Toolbar
{
    internal sealed partial class MasksExportView
    {
        public MasksExportView()
        {
            InitializeComponent();
        }
    }
}
