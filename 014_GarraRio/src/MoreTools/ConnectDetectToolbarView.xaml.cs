namespace GarraRio.Wpf.MoreTools;


using System.Windows;
using System.Windows.Controls;
/// <summary>
/// Interaction logic for ConnectDetectToolbarView.xaml
/// </summary>
internal sealed partial class ConnectDetectToolbarView : UserControl
{
	/// <summary>
	/// Loads the paired XAML; code touching named elements must come after.
	/// </summary>
	public ConnectDetectToolbarView() => this.InitializeComponent();
}
