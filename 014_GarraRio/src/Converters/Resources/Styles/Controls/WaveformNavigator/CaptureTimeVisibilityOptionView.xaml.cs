/*
 * Only loads the XAML layout for this control on construction.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformNavigator;

internal sealed partial class CaptureTimeVisibilityOptionView : UserControl
{
    public CaptureTimeVisibilityOptionView() => this.InitializeComponent();
}
