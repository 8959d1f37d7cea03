/*
 * Code-behind for a user control whose constructor only loads its XAML layout; it adds no state,
 * handlers or logic.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionEvents.Options
{
    /// <summary>
    ///     Interaction logic for MeasurementLimitEventSourcesView.xaml
    /// </summary>
    internal sealed partial class MeasurementLimitEventSourcesView : UserControl
    {
        public MeasurementLimitEventSourcesView()
        {
            this.InitializeComponent();
        }
    }
}
