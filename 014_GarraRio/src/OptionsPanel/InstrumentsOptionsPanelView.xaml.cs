/*
 * Code-behind for an options panel view that loads its XAML and then sets the panel title from a
 * localized string.
 */
using Velbebex.MVVM.Resources;
using System.Windows.Controls;
using Velbebex.ViewModels;

namespace GarraRio.Wpf.OptionsPanel
{
	/// <summary>
	/// Interaction logic for InstrumentsOptionsPanelView.xaml
	/// </summary>
	internal sealed partial class InstrumentsOptionsPanelView : OptionPanelControl
    {
        /// <summary>
        /// Static, so every instance shares one localizer, resolved from the container when the
        /// type is first used.
        /// </summary>
        private static readonly Localizer rm = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>();

        public InstrumentsOptionsPanelView() : base(false)
        {
            InitializeComponent();
            // Set after InitializeComponent so this localized title is the final value.
            Title = rm.GetString("Instruments");
        }
    }
}
