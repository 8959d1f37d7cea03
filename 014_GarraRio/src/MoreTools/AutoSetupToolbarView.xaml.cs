namespace GarraRio.Wpf.MoreTools;


using System.Windows;
using System.Windows.Controls;
/// <summary>
/// Interaction logic for AutoSetupToolbarView.xaml
/// </summary>
internal sealed partial class AutoSetupToolbarView : UserControl
{
	/// <summary>
	/// The XAML-generated InitializeComponent builds the visual tree; it must run first.
	/// </summary>
	public AutoSetupToolbarView() => this.InitializeComponent();
}
