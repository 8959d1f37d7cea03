/*
 * WPF user control whose content is defined entirely in its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformNavigator;

internal sealed partial class TriggerTimestampVisibilityView : UserControl
{
    public TriggerTimestampVisibilityView()
    {
        // Builds the XAML-declared elements, which don't exist until this runs.
        InitializeComponent();
    }
}
