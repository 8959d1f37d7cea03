/*
 * Code-behind only; the constructor loads the markup-defined control and adds no behavior.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration;

internal sealed partial class SerialDecodingConfigurationView : UserControl
{
	public SerialDecodingConfigurationView()
	{
		InitializeComponent();
	}
}
