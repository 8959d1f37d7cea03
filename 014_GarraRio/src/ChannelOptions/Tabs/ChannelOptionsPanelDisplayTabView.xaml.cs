namespace GarraRio.Wpf.ChannelOptions.Tabs
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// ChannelOptionsPanelDisplayTabView.xaml の相互作用ロジック
    /// </summary>
    internal sealed partial class ChannelOptionsPanelDisplayTabView : UserControl
    {
        /// <summary>
        ///   Initializes a new instance of the ChannelOptionsPanelDisplayTabView class. 
        /// </summary>
        public ChannelOptionsPanelDisplayTabView()
        {
            // Loads this tab's XAML markup; named elements are unavailable before this call.
            this.InitializeComponent();
        }
    }
}
