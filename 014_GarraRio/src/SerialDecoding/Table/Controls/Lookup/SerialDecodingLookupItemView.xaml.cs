/*
 * Code-behind for a lookup item user control; its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Lookup;

internal sealed partial class SerialDecodingLookupItemView : UserControl
{
    public SerialDecodingLookupItemView()
    {
        InitializeComponent();
    }
}
