/*
 * Code-behind for the filter query setup control, which only loads its XAML-defined content.
 */
namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter.Setup.Options
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    /// <summary>
    /// UserControl
    /// </summary>
    internal sealed partial class SerialDecodingFilterQuerySetupView : UserControl
	{
		/// <summary>
		/// User Control Options
		/// </summary>
		public SerialDecodingFilterQuerySetupView()
		{
			// Builds the visual tree from the XAML.
			this.InitializeComponent();
		}
	}
}
