namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter.Setup
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
    /// <summary>
    /// User Control - Serial Decoding Filter Options
    /// </summary>
    internal sealed partial class SerialDecodingFilterSetupView : UserControl
	{
		/// <summary>
		/// User Control - Serial Decoding Filter Options
		/// </summary>
		public SerialDecodingFilterSetupView()
		{
			// Builds the controls declared in the XAML before the view is used.
			this.InitializeComponent();
		}
	}
}
