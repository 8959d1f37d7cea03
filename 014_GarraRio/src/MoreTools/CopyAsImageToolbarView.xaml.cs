/*
 * Loads the toolbar's XAML, then gives its named CopyAsImage element a label resource id.
 */
namespace GarraRio.Wpf.MoreTools;


using System.Windows;
using System.Windows.Controls;

using Velbebex;
/// <summary>
/// Interaction logic for CopyAsImageToolbarView.xaml
/// </summary>
internal sealed partial class CopyAsImageToolbarView : UserControl
{
	public CopyAsImageToolbarView()
	{
		this.InitializeComponent();

		// Needs InitializeComponent to run first, since CopyAsImage is null until then.
		this.CopyAsImage.LabelResourceId = "MenuSelectionToolSelectionCopyButtonAsImage";
	}
}
