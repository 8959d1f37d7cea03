/*
 * Code-behind for an AdvancedOptionViewBase view whose constructor does nothing but load the
 * associated XAML layout.
 */
using GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

/// <summary>
/// Interaction logic for ShortEnumAdvancedOptionView.xaml.
/// </summary>
internal sealed partial class ShortEnumAdvancedOptionView : AdvancedOptionViewBase
{
    /// <inheritdoc />
    public ShortEnumAdvancedOptionView()
    {
        // Builds the XAML-declared element tree into this control.
        InitializeComponent();
    }
}
