/*
 * Constructing this control just loads its XAML layout; nothing else runs.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformNavigator;

internal sealed partial class CapturePlaybackLoopView : UserControl
{
    public CapturePlaybackLoopView() => this.InitializeComponent();
}
