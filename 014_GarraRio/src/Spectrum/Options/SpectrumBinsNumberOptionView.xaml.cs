/*
 * Code-behind for a WPF user control whose layout is defined entirely in its XAML; the constructor
 * just loads it.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Spectrum.Options
{
  internal sealed partial class SpectrumBinsNumberOptionView : UserControl, IComponentConnector
  {
    public SpectrumBinsNumberOptionView() => this.InitializeComponent();
  }
}
