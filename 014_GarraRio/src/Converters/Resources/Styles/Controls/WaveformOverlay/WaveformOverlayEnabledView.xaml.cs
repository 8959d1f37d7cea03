/*
 * Code-behind that just calls InitializeComponent to load its XAML layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformOverlay;

internal sealed partial class WaveformOverlayEnabledView : UserControl
{
    public WaveformOverlayEnabledView() => this.InitializeComponent();
}
