namespace GarraRio.Wpf.SerialDecoding.Table.Controls.ActionEvent
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
    /// <summary>
    /// User Control - Serial Decoding Add
    /// </summary>
    internal sealed partial class SerialDecodingAddActionEventFromTableView : TableControlBase
	{
		/// <summary>
		/// Preview Control
		/// </summary>
		public SerialDecodingAddActionEventFromTableView()
		{
            // Loads the XAML markup; named elements are unset until this has run.
            this.InitializeComponent();
		}
	}
}
