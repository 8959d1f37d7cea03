namespace GarraRio.Wpf.ChannelOptions.Tabs
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// ChannelOptionsPanelVerticalTabView.xaml の相互作用ロジック
    /// </summary>
    internal sealed partial class ChannelOptionsPanelVerticalTabView : UserControl
    {
        /// <summary>
        ///   Initializes a new instance of the ChannelOptionsPanelVerticalTabView class. 
        /// </summary>
        public ChannelOptionsPanelVerticalTabView()
        {
            // Loads this tab's XAML markup; named elements are unavailable before this call.
            this.InitializeComponent();
        }
    }
}
