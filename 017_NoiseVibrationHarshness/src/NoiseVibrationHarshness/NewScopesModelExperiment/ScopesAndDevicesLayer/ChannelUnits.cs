/*
 * Units of a channel: volts (value 0, the default) or pascals.
 */
namespace NoiseVibrationHarshness.NewScopesModelExperiment.ScopesAndDevicesLayer;

public enum ChannelUnits
{
    Volts,
    Pascals
}
