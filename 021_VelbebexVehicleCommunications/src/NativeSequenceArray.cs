/*
 * Holds an unmanaged array of TimestampRecord elements tagged with the SequenceArray IoCtl, filled
 * from a managed array and read back as one. Dispose frees the array with Marshal.FreeHGlobal.
 */
using System;
using System.Runtime.InteropServices;
using QuavoRix;

internal struct NativeSequenceArray : IIoCtlSource, IDisposable
{
    private readonly PduIoCtlId _ElementHandle;
    private uint _Count;
    private nint _Elements;

    public NativeSequenceArray()
    {
        this._Count = 0;
        this._Elements = 0;
        this._ElementHandle = PduIoCtlId.SequenceArray;
    }

    public readonly PduIoCtlId ElementHandle => this._ElementHandle;

    PduIoCtlId IIoCtlSource.DefaultIoCtl => this._ElementHandle;

    internal readonly uint Count() => this._Count;

    internal readonly TimestampRecord[] GetElements() => this._Elements.ToArray<TimestampRecord>(this.Count());

    /// <summary>
    /// Pointer and count are set together, so GetElements reads exactly value.Length items; an
    /// empty array gives a count of 0.
    /// </summary>
    internal void SetElements(TimestampRecord[] value)
    {
        this._Elements = value.ToPtr();
        this._Count = (uint)value.Length;
    }

    public readonly void Dispose() => Marshal.FreeHGlobal(this._Elements);
}
