/*
 * Holds an unmanaged array of PduStatusInfo elements tagged with the StatusArray IoCtl, filled
 * from a managed array and read back as one. Dispose frees the array with Marshal.FreeHGlobal.
 */
using System;
using System.Runtime.InteropServices;
using QuavoRix;

internal struct NativeStructArray : IIoCtlSource, IDisposable
{
    private readonly PduIoCtlId _ElementHandle;
    private uint _Count;
    private nint _Elements;

    public NativeStructArray()
    {
        this._Count = 0;
        this._Elements = 0;
        this._ElementHandle = PduIoCtlId.StatusArray;
    }

    public readonly PduIoCtlId ElementHandle => this._ElementHandle;

    PduIoCtlId IIoCtlSource.DefaultIoCtl => this._ElementHandle;

    internal readonly uint Count() => this._Count;

    internal readonly PduStatusInfo[] GetElements() => this._Elements.ToArray<PduStatusInfo>(this.Count());

    /// <summary>
    /// The count is written before the pointer, but both are set before GetElements can use them,
    /// so it reads value.Length items.
    /// </summary>
    internal void SetElements(PduStatusInfo[] value)
    {
        this._Count = (uint)value.Length;
        this._Elements = value.ToPtr();
    }

    public readonly void Dispose() => Marshal.FreeHGlobal(this._Elements);
}
