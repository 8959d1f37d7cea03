/*
 * Only builds the control from its markup and adds no other behavior.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class OpenDialogToolbarView : UserControl
{
    public OpenDialogToolbarView()
    {
        InitializeComponent();
    }
}
