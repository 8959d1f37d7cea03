using Converters;
using GarraRio.Wpf.Controls;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.OptionsPanel;

/// <summary>
/// Interaction logic for RulersOptionsPanelView.xaml
/// </summary>
internal sealed partial class RulersOptionsPanelView : OptionPanelControl
{
	/// <summary>
	/// This static field is shared by all instances and resolved once for the type.
	/// </summary>
	protected static Localizer ResourceLocalizer = VelbebexIoC.Default.Resolve<Localizer>(StringTable.GetString(77));

	/// <summary>
	/// Initializes a new instance of the <see cref="RulersOptionsPanelView"/> class.
	/// </summary>
	public RulersOptionsPanelView() : base(false)
	{
		InitializeComponent();
		// The title is looked up once, at construction.
		Title = ResourceLocalizer.GetString(StringTable.GetString(1590));
	}
}
