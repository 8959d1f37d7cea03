/*
 * Code-behind for a WPF user control whose layout comes from XAML; the constructor only calls
 * InitializeComponent.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Timebase
{
  internal sealed partial class TimebaseStreamingPreviousBufferModeView : 
    UserControl,
    IComponentConnector
  {
    public TimebaseStreamingPreviousBufferModeView() => this.InitializeComponent();
  }
}
