/*
 * Supplies an AdvancedOptionViewBase subclass whose whole setup is loading its XAML-defined layout
 * in the constructor.
 */
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

/// <summary>
/// Interaction logic for IntPresetsAdvancedOptionView.xaml
/// </summary>
internal sealed partial class IntPresetsAdvancedOptionView : AdvancedOptionViewBase
{
    /// <inheritdoc />
    public IntPresetsAdvancedOptionView()
    {
        // Parses the compiled XAML and assigns its named elements to the generated fields.
        InitializeComponent();
    }
}
