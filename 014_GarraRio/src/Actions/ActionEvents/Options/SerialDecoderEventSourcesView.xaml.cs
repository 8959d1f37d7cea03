/*
 * Code-behind for a user control whose constructor only calls InitializeComponent; all content and
 * bindings come from its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionEvents.Options
{
    /// <summary>
    ///     Interaction logic for SerialDecoderEventSourcesView.xaml
    /// </summary>
    internal sealed partial class SerialDecoderEventSourcesView : UserControl
    {
        public SerialDecoderEventSourcesView()
        {
            this.InitializeComponent();
        }
    }
}
