/*
 * Code-behind for a WPF user control that can be built bare or with a view model set as its
 * binding source.
 */
using System.Windows.Controls;
using Velbebex.ViewModels.ReferenceWaveforms;

namespace GarraRio.Wpf.ReferenceWaveforms;

internal sealed partial class ReferenceWaveformAddSectionView : UserControl
{
    public ReferenceWaveformAddSectionView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chains to the parameterless constructor so the XAML is loaded before the view model becomes
    /// the DataContext.
    /// </summary>
    public ReferenceWaveformAddSectionView(
        ReferenceWaveformAddSectionViewModel viewModel)
        : this()
    {
        DataContext = viewModel;
    }
}
