/*
 * Code-behind for the baud rate option view, which loads its XAML.
 */
namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

internal sealed partial class BaudRateAdvancedOptionView : AdvancedOptionViewBase
{
    public BaudRateAdvancedOptionView() => this.InitializeComponent();
}
