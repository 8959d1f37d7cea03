/*
 * Code-behind for the export data panel, a TableControlBase and so a Grid with a LabelVisible
 * property; its constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls;

/// <summary>
/// Interaction logic for SerialDecodingExportDataView.xaml
/// </summary>
internal sealed partial class SerialDecodingExportDataView : TableControlBase
{
    public SerialDecodingExportDataView()
    {
        InitializeComponent();
    }
}
