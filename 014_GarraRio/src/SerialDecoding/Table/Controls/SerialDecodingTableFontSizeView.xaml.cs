/*
 * Code-behind for the table font size control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls;

internal sealed partial class SerialDecodingTableFontSizeView : UserControl
{
    public SerialDecodingTableFontSizeView()
    {
        InitializeComponent();
    }
}
