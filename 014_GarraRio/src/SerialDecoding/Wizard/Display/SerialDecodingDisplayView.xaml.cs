/*
 * Code-behind for the serial decoding display view; the constructor only loads its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Display;

/// <summary>
///     Interaction logic for SerialDecodingDisplayView.xaml.
/// </summary>
internal sealed partial class SerialDecodingDisplayView : UserControl
{
    public SerialDecodingDisplayView()
    {
        this.InitializeComponent();
    }
}
