/*
 * Builds the control from its markup, then gives its Print button a label resource key.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class PrintToolbarView : UserControl
{
    public PrintToolbarView()
    {
        InitializeComponent();
        Print.LabelResourceId = "k_printout_label_tips_subtitle";
    }
}
