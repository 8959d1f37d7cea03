/*
 * WPF user control with no logic beyond loading its XAML markup.
 */
namespace GarraRio.Wpf.Rulers.Phase;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for PhaseRulersBoundaryModeOptionView.xaml.
/// </summary>
internal sealed partial class PhaseRulersBoundaryModeOptionView : UserControl
{
    public PhaseRulersBoundaryModeOptionView()
    {
        // Builds the XAML-declared element tree; named elements stay null until this runs.
        this.InitializeComponent();
    }
}
