using System.Windows.Controls;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls
{
    /// <summary>The list of channel labels shown in the channel-labels viewport member (its names and colours).</summary>
    internal sealed class ChannelLabelsListControl : UserControl
    {
        internal readonly ListView listView = new ListView();

        public ChannelLabelsListControl()
        {
            listView.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Channels"));
            listView.DisplayMemberPath = "Name";
            Content = listView;
        }
    }
}
