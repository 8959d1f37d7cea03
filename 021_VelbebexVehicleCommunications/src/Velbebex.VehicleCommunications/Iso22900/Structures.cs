/*
 * Sequential-layout structs that mirror records passed to and from native ISO 22900 calls, so the
 * order and types of their fields fix the memory layout and must not be rearranged.
 * PduMessageBuffer, ModuleInfoBuffer and UnmanagedBlob hold pointers to unmanaged blocks that they
 * free on Dispose. SetDataBuffer, SetMaskBuffer, SetIdentifiers, SetEntries and SetValue release
 * the block held before with Marshal.FreeHGlobal, then store the new pointer. The other structs
 * hold raw pointers that they never free.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using QuavoRix;
using Velbebex.VehicleCommunications.Iso22900;
using Velbebex.VehicleCommunications.Iso22900.Types;

[StructLayout(LayoutKind.Sequential)]
internal struct PduMessageBuffer : IDisposable
{
    private uint responseType;
    private uint flags;
    /// <summary>
    /// Byte length used for both the data and the mask block. Only SetMaskBuffer sets it.
    /// </summary>
    private uint dataSize;
    private nint data;
    private nint mask;
    private uint identifierCount;
    private nint identifiers;

    public readonly ResponseType GetResponseType()
    {
        return (ResponseType)responseType;
    }

    public void SetResponseType(ResponseType x)
    {
        responseType = (uint)x;
    }

    public readonly uint GetFlags()
    {
        return flags;
    }

    public void SetFlags(uint x)
    {
        flags = x;
    }

    public readonly byte[]? GetDataBuffer()
    {
        return data.ToArray<byte>(dataSize);
    }

    /// <summary>
    /// The array length must equal dataSize, so the mask is set first. After an 8-byte mask, an
    /// 8-byte data array is accepted and a 7-byte one throws before anything is freed. With no mask
    /// set, dataSize is 0 and only an empty array passes.
    /// </summary>
    public void SetDataBuffer(byte[] x)
    {
        if (x.Length != dataSize)
        {
            throw new PduApplicationException(Errors.PDU_STATUS_ERR_NOMEMORY);
        }

        if (data != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(data);
        }

        data = x.ToPtr(0);
    }

    public readonly byte[]? GetMaskBuffer()
    {
        return mask.ToArray<byte>(dataSize);
    }

    public void SetMaskBuffer(byte[] x)
    {
        if (mask != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(mask);
        }

        mask = x.ToPtr(0);
        // A new mask length also changes how many bytes GetDataBuffer reads, whatever size the
        // data block had.
        dataSize = (uint)x.Length;
    }

    public readonly uint[]? GetIdentifiers()
    {
        return identifiers.ToArray<uint>(identifierCount);
    }

    public void SetIdentifiers(uint[] x)
    {
        if (identifiers != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(identifiers);
        }

        identifiers = x.ToPtr(0);
        identifierCount = (uint)x.Length;
    }

    /// <summary>
    /// FreeHGlobal does nothing for a zero pointer, so buffers that were never set need no check.
    /// Being readonly, this method leaves the pointer fields unchanged.
    /// </summary>
    public readonly void Dispose()
    {
        Marshal.FreeHGlobal(identifiers);
        Marshal.FreeHGlobal(mask);
        Marshal.FreeHGlobal(data);
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct HandleRecord
{
    private uint status;
    private uint count;
    private nint pointer;

    internal readonly uint GetStatus()
    {
        return status;
    }

    internal void SetStatus(uint x)
    {
        status = x;
    }

    internal readonly uint GetCount()
    {
        return count;
    }

    internal void SetCount(uint x)
    {
        count = x;
    }

    internal readonly nint GetPointer()
    {
        return pointer;
    }

    internal void SetPointer(nint x)
    {
        pointer = x;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct ModuleInfoBuffer : IDisposable
{
    private uint moduleId;
    private int majorVersion;
    private int minorVersion;
    private uint flags;
    private uint dataLength;
    private nint data;
    private uint entryCount;
    private nint entries;

    internal readonly uint GetModuleId()
    {
        return moduleId;
    }

    internal void SetModuleId(uint x)
    {
        moduleId = x;
    }

    internal readonly int GetMajorVersion()
    {
        return majorVersion;
    }

    internal void SetMajorVersion(int x)
    {
        majorVersion = x;
    }

    internal readonly int GetMinorVersion()
    {
        return minorVersion;
    }

    internal void SetMinorVersion(int x)
    {
        minorVersion = x;
    }

    internal readonly uint GetFlags()
    {
        return flags;
    }

    internal void SetFlags(uint x)
    {
        flags = x;
    }

    internal readonly uint GetStructValue()
    {
        return data.ToStruct<uint>();
    }

    /// <summary>
    /// Stores one uint behind a pointer from ToPtr and records its length as 4 bytes, the size of
    /// uint.
    /// </summary>
    internal void SetStructValue(uint x)
    {
        data = x.ToPtr();
        dataLength = (uint)Unsafe.SizeOf<uint>();
    }

    internal readonly uint GetEntryCount()
    {
        return entryCount;
    }

    /// <summary>
    /// Reads entryCount PduMessageBuffer values from the unmanaged array.
    /// </summary>
    internal readonly Span<PduMessageBuffer> GetEntries()
    {
        return entries.ToArray<PduMessageBuffer>(entryCount);
    }

    /// <summary>
    /// Span.ToArray copies the elements, which duplicates each entry's data, mask and identifier
    /// pointers but not the blocks behind them. Disposing both the caller's entries and the stored
    /// ones would release those blocks twice.
    /// </summary>
    internal void SetEntries(Span<PduMessageBuffer> x)
    {
        if (entries != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(entries);
        }

        entries = x.ToArray().ToPtr(0);
        entryCount = (uint)x.Length;
    }

    /// <summary>
    /// Frees the entries block and the data block but does not dispose the individual entries, so
    /// their own buffers must be released separately.
    /// </summary>
    public readonly void Dispose()
    {
        Marshal.FreeHGlobal(entries);
        Marshal.FreeHGlobal(data);
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct HandleInfo
{
    private uint identifier;
    private uint length;
    private nint pointer;

    internal readonly uint GetIdentifier()
    {
        return identifier;
    }

    internal void SetIdentifier(uint x)
    {
        identifier = x;
    }

    internal readonly uint GetLength()
    {
        return length;
    }

    internal void SetLength(uint x)
    {
        length = x;
    }

    internal readonly nint GetPointer()
    {
        return pointer;
    }

    internal void SetPointer(nint x)
    {
        pointer = x;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct UnmanagedBlob : IDisposable
{
    private uint length;
    private nint value;

    internal readonly uint GetValue()
    {
        return value.ToStruct<uint>();
    }

    /// <summary>
    /// Frees the previous block first, and FreeHGlobal ignores a zero pointer, so the first call
    /// needs no check. SetValue(5) then SetValue(7) frees the block holding 5, keeps length at 4,
    /// and GetValue returns 7.
    /// </summary>
    internal void SetValue(uint x)
    {
        Marshal.FreeHGlobal(value);
        value = x.ToPtr();
        length = (uint)Unsafe.SizeOf<uint>();
    }

    /// <summary>
    /// Zeroing the pointer after freeing means a repeated Dispose or a later SetValue frees nothing
    /// twice. The length is left as it was.
    /// </summary>
    public void Dispose()
    {
        Marshal.FreeHGlobal(value);
        value = IntPtr.Zero;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal readonly struct ProtocolReference
{
    private readonly ModuleRequestType descriptor;
    private readonly uint index;

    internal ModuleRequestType GetDescriptor()
    {
        return descriptor;
    }

    internal uint GetIndex()
    {
        return index;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct TimingParameters
{
    private uint timeout;
    private uint interval;
    private nint handle;

    internal readonly uint GetTimeout()
    {
        return timeout;
    }

    internal void SetTimeout(uint x)
    {
        timeout = x;
    }

    internal readonly uint GetInterval()
    {
        return interval;
    }

    internal void SetInterval(uint x)
    {
        interval = x;
    }

    internal readonly nint GetHandle()
    {
        return handle;
    }

    internal void SetHandle(nint x)
    {
        handle = x;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct PduStatusInfo
{
    private uint code;
    private uint subCode;

    [MarshalAs(UnmanagedType.LPStr)]
    private readonly string shortName;

    [MarshalAs(UnmanagedType.LPStr)]
    private readonly string longName;

    private readonly PduStatus status;

    internal readonly uint GetCode()
    {
        return code;
    }

    internal void SetCode(uint x)
    {
        code = x;
    }

    internal readonly uint GetSubCode()
    {
        return subCode;
    }

    internal void SetSubCode(uint x)
    {
        subCode = x;
    }

    internal readonly string GetShortName()
    {
        return shortName;
    }

    internal readonly string GetLongName()
    {
        return longName;
    }

    internal readonly PduStatus GetStatus()
    {
        return status;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal readonly struct RangePair
{
    private readonly uint minimum;
    private readonly uint maximum;

    internal uint GetMinimum()
    {
        return minimum;
    }

    internal uint GetMaximum()
    {
        return maximum;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct ConfigurationRecord
{
    private uint version;
    private uint flags;
    private uint size;
    private nint dataPointer;

    internal readonly uint GetVersion()
    {
        return version;
    }

    internal void SetVersion(uint x)
    {
        version = x;
    }

    internal readonly uint GetFlags()
    {
        return flags;
    }

    internal void SetFlags(uint x)
    {
        flags = x;
    }

    internal readonly uint GetSize()
    {
        return size;
    }

    internal void SetSize(uint x)
    {
        size = x;
    }

    internal readonly nint GetDataPointer()
    {
        return dataPointer;
    }

    internal void SetDataPointer(nint x)
    {
        dataPointer = x;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal readonly struct FrameInfo
{
    private readonly uint identifier;
    private readonly uint length;
    private readonly nint pointer;

    internal uint GetIdentifier()
    {
        return identifier;
    }

    internal uint GetLength()
    {
        return length;
    }

    internal nint GetPointer()
    {
        return pointer;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct TimestampRecord
{
    private uint seconds;
    private uint nanoseconds;
    private readonly uint capacity;

    internal readonly uint GetSeconds()
    {
        return seconds;
    }

    internal void SetSeconds(uint x)
    {
        seconds = x;
    }

    internal readonly uint GetNanoseconds()
    {
        return nanoseconds;
    }

    internal void SetNanoseconds(uint x)
    {
        nanoseconds = x;
    }

    internal readonly uint GetCapacity()
    {
        return capacity;
    }
}

[StructLayout(LayoutKind.Sequential)]
internal struct ReceiveSlot
{
    private ReceiveState state;
    private uint index;
    private uint count;
    private nint bufferPointer;

    internal readonly ReceiveState GetState()
    {
        return state;
    }

    internal void SetState(ReceiveState x)
    {
        state = x;
    }

    internal readonly uint GetIndex()
    {
        return index;
    }

    internal void SetIndex(uint x)
    {
        index = x;
    }

    internal readonly uint GetCount()
    {
        return count;
    }

    internal void SetCount(uint x)
    {
        count = x;
    }

    internal readonly nint GetBufferPointer()
    {
        return bufferPointer;
    }

    internal void SetBufferPointer(nint x)
    {
        bufferPointer = x;
    }
}
