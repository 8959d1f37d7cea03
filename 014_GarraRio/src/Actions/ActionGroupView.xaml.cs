using System.Windows.Controls;

namespace GarraRio.Wpf.Actions;

/// <summary>
/// Interaction logic for ActionGroupView.xaml
/// </summary>
internal sealed partial class ActionGroupView : UserControl
{
	/// <summary>
	/// Builds the visual tree from the XAML before anything can use it.
	/// </summary>
	public ActionGroupView() => InitializeComponent();
}
