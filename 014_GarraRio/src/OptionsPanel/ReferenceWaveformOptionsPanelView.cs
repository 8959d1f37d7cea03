using Converters;
using GarraRio.Wpf.Controls;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel;

/// <summary>
/// Interaction logic for ReferenceWaveformOptionsPanelView.xaml
/// </summary>
internal sealed partial class ReferenceWaveformOptionsPanelView : OptionPanelControl
{
	/// <summary>
	/// This static field is shared by all instances and resolved once for the type.
	/// </summary>
	protected static Localizer ResourceLocalizer = VelbebexIoC.Default.Resolve<Localizer>(StringTable.GetString(1621));

	/// <summary>
	/// Initializes a new instance of the <see cref="ReferenceWaveformOptionsPanelView"/> class.
	/// </summary>
	public ReferenceWaveformOptionsPanelView() : base(false)
	{
		InitializeComponent();
		// The title is looked up once, at construction.
		Title = ResourceLocalizer.GetString(StringTable.GetString(1153));
	}
}
