/*
 * Code-behind for a WPF user control whose layout and behaviour come entirely from its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ReferenceWaveforms;

internal sealed partial class ReferenceWaveformAddDataSourceButtonView : UserControl
{
    public ReferenceWaveformAddDataSourceButtonView()
    {
        InitializeComponent();
    }
}
