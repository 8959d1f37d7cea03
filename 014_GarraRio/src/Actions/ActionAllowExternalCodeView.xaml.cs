/*
 * Code-behind for a XAML user control that only loads its markup-defined content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions;

internal sealed partial class ActionAllowExternalCodeView : UserControl
{
    public ActionAllowExternalCodeView()
    {
        InitializeComponent();
    }
}
