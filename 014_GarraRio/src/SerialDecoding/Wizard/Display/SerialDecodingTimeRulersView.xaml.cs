/*
 * Code-behind for the serial decoding time rulers view; the constructor only loads its XAML
 * content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Display;

/// <summary>
///     Interaction logic for SerialDecodingTimeRulersView.xaml.
/// </summary>
internal sealed partial class SerialDecodingTimeRulersView
{
    public SerialDecodingTimeRulersView()
    {
        this.InitializeComponent();
    }
}
