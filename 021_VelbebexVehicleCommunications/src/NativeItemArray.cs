/*
 * Holds an entry count and an unmanaged pointer to RangePair entries, tagged with the ItemArray
 * I/O-control id; SetItems sets both, GetItems reads them back and Dispose frees the pointer with
 * FreeHGlobal.
 */
using System;
using System.Runtime.InteropServices;
using QuavoRix;

internal struct NativeItemArray : IIoCtlSource, IDisposable
{
    private readonly PduIoCtlId _ItemHandle;
    private uint _NumEntries;
    private nint _pEntries;

    /// <summary>
    /// default(NativeItemArray) skips this constructor, so its id stays at the enum's zero value
    /// instead of ItemArray.
    /// </summary>
    public NativeItemArray()
    {
        this._NumEntries = 0;
        this._pEntries = 0;
        this._ItemHandle = PduIoCtlId.ItemArray;
    }

    public readonly PduIoCtlId ItemHandle => this._ItemHandle;

    PduIoCtlId IIoCtlSource.DefaultIoCtl => this._ItemHandle;

    internal readonly uint Count() => this._NumEntries;

    internal readonly RangePair[] GetItems() => this._pEntries.ToArray<RangePair>(this.Count());

    internal void SetItems(RangePair[] value)
    {
        this._pEntries = value.ToPtr();
        this._NumEntries = (uint)value.Length;
    }

    public readonly void Dispose() => Marshal.FreeHGlobal(this._pEntries);
}
