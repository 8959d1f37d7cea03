/*
 * Code-behind for another AdvancedOptionViewBase view; constructing it only loads the layout
 * declared in XAML.
 */
using GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

/// <summary>
/// Interaction logic for LongEnumAdvancedOptionView.xaml.
/// </summary>
internal sealed partial class LongEnumAdvancedOptionView : AdvancedOptionViewBase
{
    /// <inheritdoc />
    public LongEnumAdvancedOptionView()
    {
        // Loads the component's XAML resource into this instance.
        InitializeComponent();
    }
}
