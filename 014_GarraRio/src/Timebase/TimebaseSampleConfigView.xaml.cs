/*
 * Code-behind for a WPF control that holds two calculator elements; a left click on either one
 * asks that calculator to open its popup.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace GarraRio.Wpf.Timebase
{
  internal sealed partial class TimebaseSampleConfigView : UserControl, IComponentConnector
  {
    public TimebaseSampleConfigView() => this.InitializeComponent();

    private void MaxSamplesCalculator_OnPreviewMouseLeftButtonDown(
      object sender,
      MouseButtonEventArgs e)
    {
      // When OpenPopup returns true, the preview click is marked handled, so later mouse handlers
      // along the route do not also act on it.
      e.Handled = MaxSamplesCalculator.OpenPopup();
    }

    private void SampleRateCalculator_OnPreviewMouseLeftButtonDown(
      object sender,
      MouseButtonEventArgs e)
    {
      // Same pattern as the other calculator: the event is handled only when OpenPopup reports
      // true.
      e.Handled = SampleRateCalculator.OpenPopup();
    }
  }
}
