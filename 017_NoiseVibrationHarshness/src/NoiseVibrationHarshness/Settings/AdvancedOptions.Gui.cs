using System;
using NoiseVibrationHarshness.Settings;

internal sealed class AdvancedOptionsDefaultsApplier : ISettingsSource
{
    private readonly Action enableAction;
    private bool initialized;

    internal AdvancedOptionsDefaultsApplier(IOemFeatures oemFeatures, AdvancedOptions advancedOptions)
    {
        enableAction = advancedOptions.SetDefaultValues;

        SetEnabled(oemFeatures.Variant == OemVariant.NoiseCheck);
    }

    public bool IsEnabled()
    {
        return initialized;
    }

    public void SetEnabled(bool initialized)
    {
        this.initialized = initialized;
    }

    public void ApplyDefaultValuesIfDisabled()
    {
        if (IsEnabled())
            enableAction();
    }
}
