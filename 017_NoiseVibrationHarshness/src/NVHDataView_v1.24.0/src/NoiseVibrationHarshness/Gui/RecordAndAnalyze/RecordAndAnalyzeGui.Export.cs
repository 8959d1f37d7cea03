internal sealed class EmptyFeatureInitializer : ISettingsSource
{
    public void Initialize()
    {
    }
}
