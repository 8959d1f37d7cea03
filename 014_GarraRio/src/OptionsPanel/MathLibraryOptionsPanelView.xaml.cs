/*
 * Code-behind for an options panel view whose constructor only loads the XAML content.
 */
using System.Windows.Controls;
using Velbebex.ViewModels;

namespace GarraRio.Wpf.OptionsPanel
{
	/// <summary>
	/// Interaction logic for MathLibraryOptionsPanelView.xaml
	/// </summary>
	internal sealed partial class MathLibraryOptionsPanelView : OptionPanelControl
    {
        public MathLibraryOptionsPanelView() : base(false)
        {
            InitializeComponent();
        }
    }
}
