/*
 * Code-behind that only loads the control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Triggers.Properties;

internal sealed partial class TriggerSegmentsView : UserControl
{
    public TriggerSegmentsView() =>
        InitializeComponent();
}
