namespace GarraRio.Wpf.MoreTools;


using System.Windows;
using System.Windows.Controls;
/// <summary>
/// Interaction logic for ActionsToolbarView.xaml
/// </summary>
internal sealed partial class ActionsToolbarView : UserControl
{
	/// <summary>
	/// Loads the markup from the paired XAML; skipping it leaves named elements null.
	/// </summary>
	public ActionsToolbarView() => this.InitializeComponent();
}
