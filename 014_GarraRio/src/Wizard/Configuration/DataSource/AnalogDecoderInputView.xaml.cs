/*
 * User control code-behind whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.DataSource;

internal sealed partial class AnalogDecoderInputView : UserControl
{
	public AnalogDecoderInputView()
	{
		InitializeComponent();
	}
}
