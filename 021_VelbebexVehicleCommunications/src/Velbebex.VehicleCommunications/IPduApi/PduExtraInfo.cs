/*
 * Copies the header and footer bytes out of a native buffer descriptor into managed arrays when
 * constructed, so the values can be read independently of that native memory.
 */
namespace Velbebex.VehicleCommunications.Iso22900;

public readonly unsafe struct ExtraInfo
{
    private readonly ReadOnlyMemory<byte> headerBytes;
    private readonly ReadOnlyMemory<byte> footerBytes;
    internal ExtraInfo(PduBufferInfo* x)
    {
        headerBytes = x->ByteCount == 0 || x->DataPointer == null ? [] : new ReadOnlySpan<byte>(x->DataPointer, (int)x->ByteCount).ToArray();
        // The footer reads Capacity bytes from StatusPointer. A zero count or null pointer yields
        // an empty buffer.
        footerBytes = x->Capacity == 0 || x->StatusPointer == null ? [] : new ReadOnlySpan<byte>(x->StatusPointer, (int)x->Capacity).ToArray();
    }

    public ReadOnlyMemory<byte> HeaderBytes => headerBytes;
    public ReadOnlyMemory<byte> FooterBytes => footerBytes;
}
