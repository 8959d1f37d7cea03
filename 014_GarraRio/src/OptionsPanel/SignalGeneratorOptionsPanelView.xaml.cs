using Velbebex.MVVM.Resources;
using GarraRio.Wpf.Controls;
using PSLocales = Velbebex.MVVM.Resources.Localizers.Source_Localizers.GarraRio.Wpf;

namespace GarraRio.Wpf.OptionsPanel;

/// <summary>   The signal generator options panel view. </summary>
internal sealed partial class SignalGeneratorOptionsPanelView : OptionPanelControl
{
    /// <summary>   Initializes a new instance of the <see cref="SignalGeneratorOptionsPanelView"/> class. </summary>
    public SignalGeneratorOptionsPanelView() : base(true)
    {
        // Loads the XAML-defined content; it has to run before Title is set here.
        InitializeComponent();
        // Set after InitializeComponent, so this localized text replaces any Title given in the
        // XAML.
        Title = ResourceLocalizer.GetString(PSLocales.OptionsPanel.TB.SignalGenerator);
    }

    /// <summary>   Gets the resource manager. </summary>
    /// <value>   A local manager for resource. </value>
    protected static Localizer ResourceLocalizer { get; } = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>(nameof(PSLocales.OptionsPanel.Localizer));
}
