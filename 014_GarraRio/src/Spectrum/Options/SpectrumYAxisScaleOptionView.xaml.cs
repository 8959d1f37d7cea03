/*
 * Code-behind that only loads the view's XAML-defined content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Spectrum.Options;

sealed partial class SpectrumYAxisScaleOptionView : UserControl {
    public SpectrumYAxisScaleOptionView() {
        InitializeComponent();
    }
}
