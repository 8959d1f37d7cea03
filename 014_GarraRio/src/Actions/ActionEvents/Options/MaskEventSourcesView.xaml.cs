/*
 * Code-behind that only builds the control's XAML-defined content through InitializeComponent,
 * holding no state or logic.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionEvents.Options
{
    /// <summary>
    ///     Interaction logic for MaskEventSourcesView.xaml
    /// </summary>
    internal sealed partial class MaskEventSourcesView : UserControl
    {
        public MaskEventSourcesView()
        {
            this.InitializeComponent();
        }
    }
}
