/*
 * Code-behind that only loads the control's XAML-defined content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.ZoomOverview;

internal sealed partial class AwgAreaSelectView : UserControl
{
    public AwgAreaSelectView()
    {
        InitializeComponent();
    }
}
