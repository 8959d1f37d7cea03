/*
 * Code-behind for a XAML-defined user control; construction only runs InitializeComponent to build
 * the markup.
 */
using System.Windows;
using System.Windows.Controls;

// ReSharper disable once CheckNamespace
namespace GarraRio.Wpf.Spectrum.Options;

internal sealed partial class SpectrumWindowFunctionOptionView : UserControl
{
    public SpectrumWindowFunctionOptionView()
    {
        InitializeComponent();
    }
}
