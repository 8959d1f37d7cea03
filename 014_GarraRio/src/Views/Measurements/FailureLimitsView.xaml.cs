/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements;

internal sealed partial class FailureLimitsView : UserControl
{
    public FailureLimitsView()
    {
        InitializeComponent();
    }
}
