using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.Views;

/// <summary>
/// Interaction logic for ViewNameView.xaml
/// </summary>
internal sealed partial class ViewNameView : UserControl
{
        public ViewNameView()
        {
                // Builds the child elements from the paired XAML; named elements exist only
                // afterwards.
                this.InitializeComponent();
        }
}
