/*
 * Code-behind for an options panel view whose constructor only loads the XAML content.
 */
using System.Windows.Controls;
using Velbebex.ViewModels;

namespace GarraRio.Wpf.OptionsPanel
{
	/// <summary>
	/// Interaction logic for MeasurementsOptionsPanelView.xaml
	/// </summary>
	internal sealed partial class MeasurementsOptionsPanelView : OptionPanelControl
    {
        public MeasurementsOptionsPanelView() : base(false)
        {
            InitializeComponent();
        }
    }
}
