using NoiseVibrationHarshness.Tach;

/// <summary>
/// A wizard step whose content follows the tachometer input chosen earlier in the wizard.
/// </summary>
internal interface IDifferentialStageView
{
    void OnTachInputTypeChanged(TachInputType tachInputType);
}

/// <summary>
/// A powertrain editor that tells whether a vehicle has been chosen.
/// </summary>
internal interface IWizardStages
{
    bool IsVehicleSelected { get; }
}

/// <summary>
/// What a channel gives back when asked to edit its scale; <see cref="NotHandled"/> lets the panel do it.
/// </summary>
internal sealed class ChannelEditorView
{
    public static readonly ChannelEditorView NotHandled = new ChannelEditorView();
}

/// <summary>
/// What a channel gives back when asked to fit its scale; <see cref="NotHandled"/> lets the panel do it.
/// </summary>
internal sealed class ChannelSummaryView
{
    public static readonly ChannelSummaryView NotHandled = new ChannelSummaryView();
}
