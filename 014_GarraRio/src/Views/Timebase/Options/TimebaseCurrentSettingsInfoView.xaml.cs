/*
 * Code-behind for a WPF user control holding no logic; its displayed content is defined by the
 * XAML.
 */
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.Timebase.Options
{
  internal sealed partial class TimebaseCurrentSettingsInfoView : UserControl, IComponentConnector
  {
    public TimebaseCurrentSettingsInfoView() => this.InitializeComponent();
  }
}
