namespace GarraRio.Wpf.ChannelOptions.Tabs
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// ChannelOptionsPanelProbesTabView.xaml の相互作用ロジック
    /// </summary>
    internal sealed partial class ChannelOptionsPanelProbesTabView : UserControl
    {
        /// <summary>
        ///   Initializes a new instance of the ChannelOptionsPanelProbesTabView class. 
        /// </summary>
        public ChannelOptionsPanelProbesTabView()
        {
            // Loads this tab's XAML markup; named elements are unavailable before this call.
            this.InitializeComponent();
        }
    }
}
