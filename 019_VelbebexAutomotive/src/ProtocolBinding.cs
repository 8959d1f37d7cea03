/// <summary>
/// Immutable pairing of a protocol descriptor with a name, both fixed at construction and returned
/// unchanged by the getters.
/// </summary>
internal sealed class ProtocolBinding
{
    private readonly ProtocolDescriptor _protocol;
    private readonly string _name;

    internal ProtocolBinding(ProtocolDescriptor protocol, string name)
    {
        _protocol = protocol;
        _name = name;
    }

    public ProtocolDescriptor GetProtocol()
    {
        return _protocol;
    }

    public string GetName()
    {
        return _name;
    }
}
