/*
 * Code-behind for a WPF element built on StackPanel rather than UserControl, with its children
 * defined in XAML.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Timebase
{
  internal sealed partial class TimebaseStreamingTransitionView : StackPanel, IComponentConnector
  {
    public TimebaseStreamingTransitionView() => this.InitializeComponent();
  }
}
