using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>Options view for the reference waveforms tool.</summary>
internal sealed partial class ReferenceWaveformsToolView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined content; without this call the view stays empty.
    /// </summary>
    public ReferenceWaveformsToolView() => InitializeComponent();
}
