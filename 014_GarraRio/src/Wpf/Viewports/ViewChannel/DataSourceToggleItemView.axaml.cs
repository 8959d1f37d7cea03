/*
 * Backs a XAML user control; its constructor just loads the markup and adds no behaviour.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for DataSourceToggleItemView.xaml
/// </summary>
internal sealed partial class DataSourceToggleItemView : UserControl
{
        public DataSourceToggleItemView()
        {
                this.InitializeComponent();
        }
}
