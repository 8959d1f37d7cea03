namespace GarraRio.Wpf.MoreTools;


using System.Windows;
using System.Windows.Controls;
/// <summary>
/// Interaction logic for AboutToolbarView.xaml
/// </summary>
internal sealed partial class AboutToolbarView : UserControl
{
	/// <summary>
	/// InitializeComponent loads the paired XAML; without it the control shows nothing.
	/// </summary>
	public AboutToolbarView() => this.InitializeComponent();
}
