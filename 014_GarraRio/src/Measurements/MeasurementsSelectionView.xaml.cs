/*
 * Code-behind that only builds the selection view from its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements;

internal sealed partial class MeasurementsSelectionView : UserControl
{
    public MeasurementsSelectionView()
    {
        InitializeComponent();
    }
}
