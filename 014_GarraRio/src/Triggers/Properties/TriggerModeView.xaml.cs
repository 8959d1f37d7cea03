/*
 * Code-behind for a WPF user control that only loads its XAML-declared layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace GarraRio.Wpf.Triggers.Properties;

internal sealed partial class TriggerModeView : UserControl
{
    public TriggerModeView()
    {
        InitializeComponent();
    }
}
