/*
 * Item view for one data source entry. Clicking it raises ClosePopupRequest so a listener can
 * close the popup that holds it.
 */
namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.DataSource;

using System;
using System.Windows;
using System.Windows.Controls;

internal sealed partial class SerialDecodingDataSourceItemView : UserControl
{
    public SerialDecodingDataSourceItemView() => this.InitializeComponent();

    public event Action? ClosePopupRequest;

    private void OnClick(object sender, RoutedEventArgs e)
    {
        // Marking the event handled stops it bubbling further to parent elements.
        e.Handled = true;
        this.ClosePopupRequest?.Invoke();
    }
}
