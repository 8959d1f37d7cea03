/// <summary>
/// Exposes one read-only flag saying whether the implementer is enabled.
/// </summary>
internal interface IEnabled
{
    bool Enabled { get; }
}
