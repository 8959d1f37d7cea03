/*
 * Where a scope collection comes from: a connected device or a file.
 */
namespace NoiseVibrationHarshness.NewScopesModelExperiment.ScopesAndDevicesLayer;

public enum ScopeCollectionType
{
    PhysicallyConnectedDevice,
    LoadedFromFile
}
