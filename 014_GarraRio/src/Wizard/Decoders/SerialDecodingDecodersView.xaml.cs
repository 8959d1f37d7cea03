/*
 * User control code-behind; its constructor only calls InitializeComponent.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Decoders;

internal sealed partial class SerialDecodingDecodersView : UserControl
{
	public SerialDecodingDecodersView()
	{
		InitializeComponent();
	}
}
