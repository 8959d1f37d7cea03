/*
 * Code-behind for a XAML user control that only loads its markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions;

internal sealed partial class ActionEnabledView : UserControl
{
    public ActionEnabledView()
    {
        InitializeComponent();
    }
}
