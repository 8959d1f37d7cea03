/*
 * Code-behind for a XAML user control that only loads its markup when constructed.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for DeepMeasureToggleView.xaml
/// </summary>
internal sealed partial class DeepMeasureToggleView : UserControl
{
        public DeepMeasureToggleView()
        {
                this.InitializeComponent();
        }
}
