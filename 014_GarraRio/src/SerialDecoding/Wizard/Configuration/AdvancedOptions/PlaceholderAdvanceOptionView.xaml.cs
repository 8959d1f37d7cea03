/*
 * Code-behind for a view derived from AdvancedOptionViewBase; all it does in code is load its XAML
 * at construction.
 */
using System.Windows;
using GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

/// <summary>
/// Interaction logic for PlaceholderAdvanceOptionView.
/// </summary>
internal sealed partial class PlaceholderAdvanceOptionView : AdvancedOptionViewBase
{
    /// <inheritdoc />
    public PlaceholderAdvanceOptionView()
    {
        // Instantiates the content declared in the markup.
        InitializeComponent();
    }
}
