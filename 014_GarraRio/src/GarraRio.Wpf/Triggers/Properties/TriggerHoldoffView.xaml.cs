using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using GarraRio.Wpf.Classes;

namespace GarraRio.Wpf.Triggers.Properties;

internal sealed partial class TriggerHoldoffView : UserControl
{
    public TriggerHoldoffView()
    {
        InitializeComponent();
    }
}
