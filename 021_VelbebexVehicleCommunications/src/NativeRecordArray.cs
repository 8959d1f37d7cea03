/*
 * Holds an unmanaged array of HandleInfo records tagged with the RecordArray IoCtl, filled from a
 * managed array and read back as one. Dispose frees the array with Marshal.FreeHGlobal.
 */
using System;
using System.Runtime.InteropServices;
using QuavoRix;

internal struct NativeRecordArray : IIoCtlSource, IDisposable
{
    private readonly PduIoCtlId _RecordHandle;
    private uint _Count;
    private nint _Records;

    public NativeRecordArray()
    {
        this._Count = 0;
        this._RecordHandle = PduIoCtlId.RecordArray;
        this._Records = 0;
    }

    public readonly PduIoCtlId RecordHandle => this._RecordHandle;

    PduIoCtlId IIoCtlSource.DefaultIoCtl => this._RecordHandle;

    internal readonly uint Count() => this._Count;

    internal readonly HandleInfo[] GetRecords() => this._Records.ToArray<HandleInfo>(this.Count());

    /// <summary>
    /// Pointer and count are set together, so GetRecords reads exactly value.Length items; three
    /// records give a count of 3.
    /// </summary>
    internal void SetRecords(HandleInfo[] value)
    {
        this._Records = value.ToPtr();
        this._Count = (uint)value.Length;
    }

    public readonly void Dispose() => Marshal.FreeHGlobal(this._Records);
}
