/// <summary>
/// Immutable descriptor that pairs an IoCtl handle, also returned as its default IoCtl, with flags,
/// a buffer pointer and its length, and a second buffer pointer.
/// </summary>
internal readonly struct DualBufferDescriptor : IIoCtlSource
{
    private readonly PduIoCtlId _Handle;
    private readonly uint _Flags;
    private readonly nint _Buffer;
    private readonly uint _Length;
    private readonly nint _ExtraBuffer;

    public PduIoCtlId Handle => this._Handle;

    PduIoCtlId IIoCtlSource.DefaultIoCtl => this._Handle;

    internal uint Flags() => this._Flags;

    internal nint Buffer() => this._Buffer;

    internal uint Length() => this._Length;

    internal nint ExtraBuffer() => this._ExtraBuffer;
}
