/*
 * WPF user control code-behind that only loads the accompanying XAML content.
 */
namespace GarraRio.Wpf.Rulers.Vertical;

using System.Windows.Controls;

internal sealed partial class VerticalRulersView : UserControl
{
    public VerticalRulersView()
    {
        this.InitializeComponent();
    }
}
