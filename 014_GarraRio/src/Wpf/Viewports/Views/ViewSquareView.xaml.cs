/*
 * Backs a XAML user control whose constructor only loads its markup via InitializeComponent,
 * adding no further behaviour.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.Views;

/// <summary>
/// Interaction logic for ViewSquareView.xaml
/// </summary>
internal sealed partial class ViewSquareView : UserControl
{
        public ViewSquareView()
        {
                this.InitializeComponent();
        }
}
