/*
 * Code-behind for the graph packet display format view, a PacketDisplayFormatControl whose
 * constructor only loads its XAML content.
 */
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Display;

/// <summary>
///     Interaction logic for GraphPacketDisplayFormatView.xaml.
/// </summary>
internal partial class GraphPacketDisplayFormatView : PacketDisplayFormatControl
{
    public GraphPacketDisplayFormatView()
    {
        this.InitializeComponent();
    }
}
