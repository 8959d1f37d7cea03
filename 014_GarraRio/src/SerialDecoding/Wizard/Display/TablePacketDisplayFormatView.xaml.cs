/*
 * Code-behind for the table packet display format view, a PacketDisplayFormatControl whose
 * constructor only loads its XAML content.
 */
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Display;

/// <summary>
///     Interaction logic for TablePacketDisplayFormatView.xaml.
/// </summary>
internal partial class TablePacketDisplayFormatView : PacketDisplayFormatControl
{
    public TablePacketDisplayFormatView()
    {
        this.InitializeComponent();
    }
}
