/*
 * Code-behind that only loads this control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformNavigator;

internal sealed partial class CapturePlaybackIntervalView : UserControl
{
    public CapturePlaybackIntervalView() => this.InitializeComponent();
}
