using System.Windows.Controls;

namespace GarraRio.Wpf.Actions;

/// <summary>
/// Interaction logic for ActionRemoveView.xaml
/// </summary>
internal sealed partial class ActionRemoveView : UserControl
{
	/// <summary>
	/// Builds the control from its XAML; named elements exist only afterwards.
	/// </summary>
	public ActionRemoveView() => InitializeComponent();
}
