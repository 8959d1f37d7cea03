using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions
{
    /// <summary>
    /// Interaction logic for ChannelColourView.xaml
    /// </summary>
    internal sealed partial class ChannelColourView : UserControl
    {
        /// <summary>
        /// Loads the markup that defines this view's content and named elements.
        /// </summary>
        public ChannelColourView() => InitializeComponent();
    }
}
