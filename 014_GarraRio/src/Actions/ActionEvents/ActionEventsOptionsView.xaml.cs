using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionEvents;

/// <summary>
/// Interaction logic for ActionEventsOptionsView.xaml
/// </summary>
internal sealed partial class ActionEventsOptionsView : UserControl
{
	/// <summary>
	/// Loads the XAML-defined content; named elements exist only after this.
	/// </summary>
	public ActionEventsOptionsView() => InitializeComponent();
}
