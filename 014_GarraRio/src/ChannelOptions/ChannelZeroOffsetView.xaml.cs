namespace GarraRio.Wpf.ChannelOptions
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    /// <summary>
    ///   The View for the channel zero offset UI element.
    /// </summary>
    internal sealed partial class ChannelZeroOffsetView : UserControl
    {
        /// <summary>
        ///   Initializes a new instance of the ChannelZeroOffsetView class. 
        /// </summary>
        public ChannelZeroOffsetView()
        {
            // Loads the XAML markup; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
