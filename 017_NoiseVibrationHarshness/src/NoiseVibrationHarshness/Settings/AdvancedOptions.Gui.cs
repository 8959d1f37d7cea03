using System;
using NoiseVibrationHarshness.Settings;

internal sealed class AdvancedOptionsDefaultsApplier : ISettingsSource
{
    private readonly Action enableAction;
    private bool initialized;

    internal AdvancedOptionsDefaultsApplier(IOemFeatures oemFeatures, AdvancedOptions advancedOptions)
    {
        enableAction = advancedOptions.SetDefaultValues;

        // the defaults were forced for a "NoiseCheck" OEM variant, which OemType does not have: never forced
        SetEnabled(false);
    }

    public bool IsEnabled()
    {
        return initialized;
    }

    public void SetEnabled(bool initialized)
    {
        this.initialized = initialized;
    }

    /// <summary>
    /// Defaults are applied only while IsEnabled is true. The constructor sets it to false, so
    /// nothing happens until SetEnabled(true) is called.
    /// </summary>
    public void ApplyDefaultValuesIfDisabled()
    {
        if (IsEnabled())
            enableAction();
    }
}
