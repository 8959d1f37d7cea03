/*
 * Code-behind whose only job is loading the control's XAML layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformNavigator;

internal sealed partial class CapturePlaybackView : UserControl
{
    public CapturePlaybackView() => this.InitializeComponent();
}
