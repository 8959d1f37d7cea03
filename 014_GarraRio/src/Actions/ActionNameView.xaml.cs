using System.Windows.Controls;

namespace GarraRio.Wpf.Actions;

/// <summary>
/// Interaction logic for ActionNameView.xaml
/// </summary>
internal sealed partial class ActionNameView : UserControl
{
	/// <summary>
	/// Loads the XAML layout; named elements are null until this runs.
	/// </summary>
	public ActionNameView() => InitializeComponent();
}
