/*
 * Mutable parameter block tagged with the ParameterBlock IoCtl, which it also reports as its
 * default IoCtl. It carries an element count, data type, parameter class and unmanaged pointer,
 * each set through its own setter, and Dispose frees the pointer.
 */
using System;
using System.Runtime.InteropServices;
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Types;

internal struct NativeParameterBlock : IIoCtlSource, IDisposable
{
    private readonly PduIoCtlId _ValueHandle;
    private uint _Count;
    private ParameterDataType _DataType;
    private PduParameterClass _ParameterClass;
    private nint _Pointer;

    /// <summary>
    /// Only this constructor sets the ParameterBlock handle; default(NativeParameterBlock) skips it
    /// and keeps the enum's default handle.
    /// </summary>
    public NativeParameterBlock()
    {
        this._Count = 0;
        this._Pointer = 0;
        this._ValueHandle = PduIoCtlId.ParameterBlock;
        this._ParameterClass = default;
        this._DataType = default;
    }

    public readonly PduIoCtlId ValueHandle => this._ValueHandle;

    PduIoCtlId IIoCtlSource.DefaultIoCtl => this._ValueHandle;

    internal readonly uint Count() => this._Count;

    internal void SetCount(uint value) => this._Count = value;

    internal readonly ParameterDataType DataType() => this._DataType;

    internal void SetDataType(ParameterDataType value) => this._DataType = value;

    internal readonly PduParameterClass ParameterClass() => this._ParameterClass;

    internal void SetParameterClass(PduParameterClass value) => this._ParameterClass = value;

    internal readonly nint Pointer() => this._Pointer;

    internal void SetPointer(nint value) => this._Pointer = value;

    /// <summary>
    /// Freeing a zero pointer, as the constructor leaves it, does nothing; copies of this struct
    /// share the pointer.
    /// </summary>
    public readonly void Dispose() => Marshal.FreeHGlobal(this._Pointer);
}
