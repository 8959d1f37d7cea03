/// <summary>
/// Settings source whose default-value step does nothing when called.
/// </summary>
internal sealed class EmptyFeatureInitializer : ISettingsSource
{
    public void ApplyDefaultValuesIfDisabled()
    {
    }
}
