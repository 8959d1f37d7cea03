/*
 * Code-behind for a user control; its constructor only loads the markup-defined content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ConnectDetect;

internal sealed partial class ConnectDetectChannelIndicatorView : UserControl
{
  public ConnectDetectChannelIndicatorView()
  {
    InitializeComponent();
  }

}
