internal sealed class FlagSettingOne : IEnabled
{
    public bool IsEnabled
    {
        get
        {
            return true;
        }
    }
}

internal sealed class FlagSettingTwo : IEnabled
{
    public bool IsActive
    {
        get
        {
            return false;
        }
    }
}
