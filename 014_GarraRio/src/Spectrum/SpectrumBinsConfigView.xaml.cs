/*
 * Code-behind for a WPF user control; all of its content and bindings come from the XAML loaded by
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Spectrum
{
  internal sealed partial class SpectrumBinsConfigView : UserControl, IComponentConnector
  {
    public SpectrumBinsConfigView() => this.InitializeComponent();
  }
}
