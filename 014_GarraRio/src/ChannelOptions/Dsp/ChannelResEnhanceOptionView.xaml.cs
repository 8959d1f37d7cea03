using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Dsp;

/// <summary>
///     Interaction logic for ChannelResEnhanceOptionView.xaml
/// </summary>
internal sealed partial class ChannelResEnhanceOptionView : UserControl
{
    /// <summary>
    /// The constructor only loads the XAML; this code-behind adds no handlers or logic.
    /// </summary>
    public ChannelResEnhanceOptionView() => InitializeComponent();
}
