/*
 * Constructs the user control from its XAML layout with no further logic.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.DataSource;

internal sealed partial class EdgeDecoderInputView : UserControl
{
	public EdgeDecoderInputView()
	{
		InitializeComponent();
	}
}
