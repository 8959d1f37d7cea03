/*
 * Code-behind that only loads this toolbar's XAML content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Toolbars;

internal sealed partial class ResolutionToolbarView : UserControl
{
    public ResolutionToolbarView()
    {
        InitializeComponent();
    }
}
