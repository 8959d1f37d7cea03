/*
 * Loads the toolbar's XAML, then sets the label resource id on its Rulers element.
 */
namespace GarraRio.Wpf.MoreTools;


using System.Windows;
using System.Windows.Controls;
/// <summary>
/// Interaction logic for DeepMeasureToolbarView.xaml
/// </summary>
internal sealed partial class DeepMeasureToolbarView : UserControl
{
	public DeepMeasureToolbarView()
	{
		this.InitializeComponent();

		// Rulers is only set once InitializeComponent has loaded the XAML.
		this.Rulers.LabelResourceId = "MenuSelectionToolSelectionShowRulersDialog";
	}
}
