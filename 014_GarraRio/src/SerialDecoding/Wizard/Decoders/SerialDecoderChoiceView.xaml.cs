/*
 * Code-behind for the serial decoder choice view; its constructor only loads the XAML-defined
 * content via InitializeComponent.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Decoders;

/// <summary>
///     Interaction logic for SerialDecoderChoiceView.xaml.
/// </summary>
internal sealed partial class SerialDecoderChoiceView : UserControl
{
    public SerialDecoderChoiceView()
    {
        this.InitializeComponent();
    }
}
