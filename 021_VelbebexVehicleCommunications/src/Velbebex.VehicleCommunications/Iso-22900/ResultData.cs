using System.Diagnostics.CodeAnalysis;
using QuavoRix;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// Represents a <see cref="PduFrameInfo"/> structure.
/// </summary>
public unsafe readonly struct ResultData
{
    private readonly ReceiveFlags rxFlag;
    private readonly uint uniqueRespIdentifier;
    private readonly uint acceptanceId;
    private readonly TimestampIndicator timestampsFlags;
    private readonly uint transmitMessageDoneTimestamp;
    private readonly ExtraInfo? extraInfo;
    private readonly ReadOnlyMemory<byte> data;

    /// <summary>
    /// Copies every value out of the native frame, including the payload, so the struct does not
    /// point into native memory once the constructor returns.
    /// </summary>
    internal ResultData(PduFrameInfo* resultData)
    {
        // A null pointer yields zero flags instead of being dereferenced. The same applies to the
        // timestamp flags below.
        this.rxFlag = (ReceiveFlags)(resultData->IdPointer == default ? default : *resultData->IdPointer);
        this.uniqueRespIdentifier = resultData->Length;
        this.acceptanceId = resultData->AcceptanceId;
        this.timestampsFlags = (TimestampIndicator)(resultData->TimestampPointer == default ? default : *resultData->TimestampPointer);
        this.transmitMessageDoneTimestamp = resultData->Offset;
        // A zero handle gives a null ExtraInfo. Otherwise the handle is read as a PduBufferInfo
        // pointer.
        this.extraInfo = resultData->Handle == default ? default(ExtraInfo?) : new ExtraInfo((PduBufferInfo*)resultData->Handle);
        // A zero count or a null payload pointer gives an empty array. The count is cast to int,
        // so a count above int.MaxValue wraps to a negative value and the span constructor throws
        // ArgumentOutOfRangeException.
        this.data = resultData->Count == default || resultData->PayloadPointer == default
            ? Array.Empty<byte>()
            : new ReadOnlySpan<byte>((void*)resultData->PayloadPointer, (int)resultData->Count).ToArray();
    }

    /// <summary>
    /// Gets flags describing the format of received data.
    /// </summary>
    public ReceiveFlags RxFlag => this.rxFlag;

    /// <summary>
    /// Gets a 29 bit identifier that identifies the response ID of a received message.
    /// </summary>
    public uint UniqueResponseIdentifier => this.uniqueRespIdentifier;

    /// <summary>
    /// Gets an acceptance ID that contains the receive filter that allowed the message to be received.
    /// </summary>
    public uint AcceptanceId => this.acceptanceId;

    /// <summary>
    /// Gets flags containing extended parameters for the timestamps extension.
    /// </summary>
    public TimestampIndicator TimestampsFlags => this.timestampsFlags;

    /// <summary>
    /// Gets the "Transmit message done" timestamp.
    /// </summary>
    public uint TransmitMessageDoneTimestamp => this.transmitMessageDoneTimestamp;

    /// <summary>
    /// Gets a pointer to a structure that contains additional information about the received data.
    /// </summary>
    /// <remarks>
    /// This pointer may be <see cref="nint.Zero"/> if the DLL does not support the extended sets, Part 4,
    /// or if the information supplied by these extensions is not required by the application.
    /// </remarks>
    public ExtraInfo? ExtraInfo => this.extraInfo;

    /// <summary>
    /// Gets the received message data.
    /// </summary>
    public ReadOnlyMemory<byte> Data => this.data;
}
