/*
 * WPF user control whose layout and bindings all come from its XAML.
 */
namespace GarraRio.Wpf.Rulers.Vertical;

using System.Windows.Controls;

internal sealed partial class VerticalRulerItemView : UserControl
{
    public VerticalRulerItemView()
    {
        this.InitializeComponent();
    }
}
