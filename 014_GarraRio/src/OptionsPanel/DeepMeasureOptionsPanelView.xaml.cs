/*
 * Code-behind for a deep-measure options panel that passes a table-derived flag to its base class
 * and sets its Title from a localized resource string.
 */
using System.Windows;
using Converters;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for DeepMeasureOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class DeepMeasureOptionsPanelView
        : OptionPanelControl
    {
        /// <summary>
        /// Static, so it is resolved once for the type and shared by every instance.
        /// </summary>
        protected static Localizer ResourceLocalizer = VelbebexIoC.Default.Resolve<Localizer>((StringTable.GetString(1979)));

        public DeepMeasureOptionsPanelView()  : base((ValueTable.GetInt(1))!=0)
        {
            this.InitializeComponent();

            this.Title = ResourceLocalizer.GetString((StringTable.GetString(1692)));
        }
    }
}
