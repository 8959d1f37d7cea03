/*
 * Defines an AdvancedOptionViewBase view with no members beyond a constructor that loads its XAML
 * layout.
 */
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

/// <summary>
/// Interaction logic for IntegerAdvancedOptionView.xaml
/// </summary>
internal sealed partial class IntegerAdvancedOptionView : AdvancedOptionViewBase
{
    /// <inheritdoc />
    public IntegerAdvancedOptionView()
    {
        // Without this call none of the XAML-declared content or named elements would exist on the
        // instance.
        InitializeComponent();
    }
}
