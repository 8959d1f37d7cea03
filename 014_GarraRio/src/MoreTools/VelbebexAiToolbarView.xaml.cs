/*
 * Only builds the control from its markup and adds no other behavior.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class VelbebexAiToolbarView : UserControl
{
    public VelbebexAiToolbarView()
    {
        InitializeComponent();
    }
}
