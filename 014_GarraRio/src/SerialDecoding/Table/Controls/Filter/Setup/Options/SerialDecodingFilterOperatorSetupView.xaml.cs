namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter.Setup.Options
{
	using System.Windows;
	using System.Windows.Controls;
    using System.Windows.Documents;
    /// <summary>
    /// User Control - Serial Decoding Filter Operator Setup
    /// </summary>
    internal sealed partial class SerialDecodingFilterOperatorSetupView : UserControl
    {
        /// <summary>
        /// User Control
        /// </summary>
        public SerialDecodingFilterOperatorSetupView()
        {
            // Loads the markup for this view; its named elements exist only after this call.
            this.InitializeComponent();
        }
    }
}
