namespace GarraRio.Wpf.ChannelOptions.Probes
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    /// BuiltInOrIntelligentProbeParentButtonView.xaml の相互作用ロジック
    /// </summary>
    internal sealed partial class BuiltInOrIntelligentProbeParentButtonView : UserControl
    {
        /// <summary>
        ///   Initializes a new instance of the BuiltInOrIntelligentProbeParentButtonView class. 
        /// </summary>
        public BuiltInOrIntelligentProbeParentButtonView()
        {
            // Builds the button content from its XAML markup; nothing named exists before this
            // call.
            this.InitializeComponent();
        }
    }
}
