/*
 * WPF user control code-behind; its constructor only loads the XAML-defined content.
 */
namespace GarraRio.Wpf.Rulers;

using System.Windows.Controls;

internal sealed partial class HorizontalRulerEnabledView : UserControl
{
    public HorizontalRulerEnabledView()
    {
        this.InitializeComponent();
    }
}
