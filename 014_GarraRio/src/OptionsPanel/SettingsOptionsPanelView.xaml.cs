using Velbebex.MVVM.Resources;
using GarraRio.Wpf.Controls;
using TB = Velbebex.MVVM.Resources.Localizers.Source_Localizers.GarraRio.Wpf.OptionsPanel.TB;

namespace GarraRio.Wpf.OptionsPanel;

/// <summary>   The settings options panel view. </summary>
internal sealed partial class SettingsOptionsPanelView : OptionPanelControl
{
    /// <summary>   Initializes a new instance of the <see cref="SettingsOptionsPanelView"/> class. </summary>
    public SettingsOptionsPanelView() : base(true)
    {
        InitializeComponent();
        // The static ResourceLocalizer is initialised before any instance constructor runs, so it
        // can be used here.
        Title = ResourceLocalizer.GetString(TB.Settings);
    }

    /// <summary>   Gets the resource manager. </summary>
    /// <value>   A local manager for resource. </value>
    protected static Localizer ResourceLocalizer { get; } = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>(nameof(Localizer));
}
