namespace GarraRio.Wpf.MoreTools;


using System.Windows;
using System.Windows.Controls;
/// <summary>
/// Interaction logic for ConnectDeviceToolbarView.xaml
/// </summary>
internal sealed partial class ConnectDeviceToolbarView : UserControl
{
	/// <summary>
	/// InitializeComponent comes from the XAML build step and creates this control's content.
	/// </summary>
	public ConnectDeviceToolbarView() => this.InitializeComponent();
}
