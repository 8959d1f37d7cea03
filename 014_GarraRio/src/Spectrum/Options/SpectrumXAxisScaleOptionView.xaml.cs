/*
 * Code-behind for a XAML-defined user control; its constructor just loads the markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace GarraRio.Wpf.Spectrum.Options;

internal sealed partial class SpectrumXAxisScaleOptionView : UserControl
{
    public SpectrumXAxisScaleOptionView()
    {
        InitializeComponent();
    }
}
