/*
 * Code-behind for the boolean option view, which loads its XAML.
 */
namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

internal partial class BoolAdvancedOptionView : AdvancedOptionViewBase
{
    public BoolAdvancedOptionView() => this.InitializeComponent();
}
