/*
 * Code-behind for a WPF user control; its constructor loads the XAML markup and adds no behaviour.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace GarraRio.Wpf.Triggers.Properties;

internal sealed partial class TriggerFrequencyVisibilityOptionView : UserControl
{
    public TriggerFrequencyVisibilityOptionView()
    {
        InitializeComponent();
    }
}
