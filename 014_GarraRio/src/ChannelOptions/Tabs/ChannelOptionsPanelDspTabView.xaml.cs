namespace GarraRio.Wpf.ChannelOptions.Tabs
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// ChannelOptionsPanelDspTabView.xaml の相互作用ロジック
    /// </summary>
    internal sealed partial class ChannelOptionsPanelDspTabView : UserControl
    {
        /// <summary>
        ///   Initializes a new instance of the ChannelOptionsPanelDspTabView class. 
        /// </summary>
        public ChannelOptionsPanelDspTabView()
        {
            // Loads this tab's XAML markup; named elements are unavailable before this call.
            this.InitializeComponent();
        }
    }
}
