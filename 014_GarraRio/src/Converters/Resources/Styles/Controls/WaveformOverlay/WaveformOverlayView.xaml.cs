/*
 * Code-behind that only loads this control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformOverlay;

internal sealed partial class WaveformOverlayView : UserControl
{
    public WaveformOverlayView() => this.InitializeComponent();
}
