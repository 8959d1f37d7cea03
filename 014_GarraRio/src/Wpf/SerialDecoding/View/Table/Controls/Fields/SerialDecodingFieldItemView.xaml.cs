namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Fields
{
	using System.Windows;
	using System.Windows.Controls;
    using System.Windows.Documents;
    /// <summary>
    /// User Control - Serial Decoding Field Item
    /// </summary>
    internal sealed partial class SerialDecodingFieldItemView : TableControlBase
	{
		/// <summary>
		/// Usercontrol
		/// </summary>
		public SerialDecodingFieldItemView()
		{
            // Loads the XAML for this item; named elements are unset until then.
            this.InitializeComponent();
		}
	}
}
