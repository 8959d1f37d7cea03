namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter.Setup.Options
{
    using System.Windows;
    using System.Windows.Controls;
	using System.Windows.Documents;
    /// <summary>
    /// User Control - Serial Decoding Filter Column Setup
    /// </summary>
    internal sealed partial class SerialDecodingFilterColumnSetupView : UserControl
	{
        /// <summary>
		/// User Control
		/// </summary>
		public SerialDecodingFilterColumnSetupView()
		{
			// Builds the controls declared in the XAML; it must run before they are touched.
			this.InitializeComponent();
		}
	}
}
