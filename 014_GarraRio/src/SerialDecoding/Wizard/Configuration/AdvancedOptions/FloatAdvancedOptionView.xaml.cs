/*
 * Code-behind for a view derived from AdvancedOptionViewBase, whose constructor just loads the
 * matching XAML markup.
 */
using GarraRio.Wpf.Controls;
using GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

/// <summary>
/// Interaction logic for FloatAdvancedOptionView.xaml
/// </summary>
internal sealed partial class FloatAdvancedOptionView : AdvancedOptionViewBase
{
    /// <inheritdoc />
    public FloatAdvancedOptionView()
    {
        // This generated WPF call builds the element tree declared in the XAML file.
        InitializeComponent();
    }
}
