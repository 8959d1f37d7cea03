/*
 * Code-behind for a WPF user control with no logic of its own; InitializeComponent loads its XAML
 * layout.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Spectrum
{
  internal sealed partial class SpectrumAxisConfigView : UserControl, IComponentConnector
  {
    public SpectrumAxisConfigView() => this.InitializeComponent();
  }
}
