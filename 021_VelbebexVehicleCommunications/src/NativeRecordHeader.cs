/// <summary>
/// Immutable header that pairs an IoCtl handle, also its default IoCtl, with a record count and a
/// pointer.
/// </summary>
internal readonly struct NativeRecordHeader : IIoCtlSource
{
    private readonly PduIoCtlId _RecordHandle;
    private readonly uint _Count;
    private readonly nint _Pointer;

    public PduIoCtlId RecordHandle => this._RecordHandle;

    PduIoCtlId IIoCtlSource.DefaultIoCtl => this._RecordHandle;

    internal uint Count() => this._Count;

    internal nint Pointer() => this._Pointer;
}
