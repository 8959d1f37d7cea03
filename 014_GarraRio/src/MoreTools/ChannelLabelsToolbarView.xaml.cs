namespace GarraRio.Wpf.MoreTools;


using System.Windows;
using System.Windows.Controls;
/// <summary>
/// Interaction logic for ChannelLabelsToolbarView.xaml
/// </summary>
internal sealed partial class ChannelLabelsToolbarView : UserControl
{
	/// <summary>
	/// Without InitializeComponent the XAML content and bindings are never created.
	/// </summary>
	public ChannelLabelsToolbarView() => this.InitializeComponent();
}
