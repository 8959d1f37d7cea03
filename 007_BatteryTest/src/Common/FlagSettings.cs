/// <summary>
/// Two fixed IEnabled implementations: one always reports enabled, the other always disabled.
/// </summary>
internal sealed class FlagSettingOne : IEnabled
{
    public bool Enabled
    {
        get
        {
            return true;
        }
    }
}

internal sealed class FlagSettingTwo : IEnabled
{
    public bool Enabled
    {
        get
        {
            return false;
        }
    }
}
