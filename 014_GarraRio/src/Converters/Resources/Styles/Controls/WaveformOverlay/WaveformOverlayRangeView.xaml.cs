/*
 * Constructing this control only loads its XAML layout; no other logic.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformOverlay;

internal sealed partial class WaveformOverlayRangeView : UserControl
{
    public WaveformOverlayRangeView() => this.InitializeComponent();
}
