/*
 * Code-behind for the serial decoding name option view; construction only loads the XAML content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Display;

/// <summary>
///     Interaction logic for SerialDecodingNameOptionView.xaml.
/// </summary>
internal sealed partial class SerialDecodingNameOptionView
{
    public SerialDecodingNameOptionView()
    {
        this.InitializeComponent();
    }
}
