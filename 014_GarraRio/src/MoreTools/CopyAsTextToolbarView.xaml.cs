/*
 * Loads this toolbar's XAML and sets the label resource id on its CopyAsText element.
 */
namespace GarraRio.Wpf.MoreTools;


using System.Windows;
using System.Windows.Controls;

using Velbebex;
/// <summary>
/// Interaction logic for CopyAsTextToolbarView.xaml
/// </summary>
internal sealed partial class CopyAsTextToolbarView : UserControl
{
	public CopyAsTextToolbarView()
	{
		this.InitializeComponent();

		// Must come after InitializeComponent, which assigns the CopyAsText field.
		this.CopyAsText.LabelResourceId = "MenuSelectionToolSelectionCopyButtonAsTable";
	}
}
