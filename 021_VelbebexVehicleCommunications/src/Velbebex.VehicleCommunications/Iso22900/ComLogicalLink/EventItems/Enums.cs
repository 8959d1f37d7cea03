using System;
using Velbebex.VehicleCommunications.Iso22900.Can;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// The flags that control the behaviour of the Diagnostic Interface Adapter 
/// when the ComLogicalLink is created.
/// </summary>
[Flags]
public enum CreateComLogicalLinkFlags : uint
{
    /// <summary>
    /// No flags.
    /// </summary>
    None = 0x00000000,

    /// <summary>
    /// The Diagnostic Interface Adapter shall calculate the checksum for each 
    /// frame transmitted on the link.
    /// </summary>
    ChecksumMode = 0x00000040,
    
    /// <summary>
    /// The ComLogicalLink is transmitting frames already composed as complete ISO 15765-2 frames.
    /// These ISO 15765-2 frames will not be recomposed and the JPDU API J2534 Interface Type
    /// will not be used.
    /// </summary>
    RawMode = 0x00000080
}

/// <summary>
/// The flags that control the behavior of the Message Transmit.
/// </summary>
[Flags]
public enum TransmitFlags : uint
{
    /// <summary>
    /// No Transmit Message flags.
    /// </summary>
    None = 0x00000000,

    /// <summary>
    /// Enables extra information in the RxStatus field of a PDU message. 
    /// </summary>
    EnableExtraInfo = 0x00000020,

    /// <summary>
    /// Suppression of positive response. Prohibited by ISO-15031-5 and SAE J1939-21
    /// </summary>
    SuppressPositiveResponse = 0x00000040,

    /// <summary>
    /// Transmitted message is a CAN 2.0B Extended ID Format.
    /// </summary>
    Can29BitId = 0x00010000,

    /// <summary>
    /// Minimum distance between messages shall be defined by P3_min only (not by P4_min).
    /// </summary>
    WaitP3MinOnly = 0x00020000,

    /// <summary>
    /// When to prepend, fill, postpend with the value specified by the  
    /// CP_Iso15765FramePad ComParameter when transmitting the final segment of a 
    /// multi-frame ISO 15765-2 message.
    /// </summary>
    Iso15765FramePad = 0x40000000,

    /// <summary>
    /// Filtering mode that will be used by the CAN ISO TP layer for reception of 
    /// messages.
    /// </summary>
    Iso15765AddressType = 0x80000000,

    // Transmit attributes of the custom vehicle check.
    TX_ATTS_RX_IDENT_OFF = 0x00000001,
    /// <summary>
    /// Bits 0x1 to 0x8 are unused by the other transmit flags, whose lowest bit is 0x20. These
    /// attributes therefore combine with them by bitwise OR without overlap; for example,
    /// Can29BitId | TX_ATTS_HF_CAN is 0x00010008.
    /// </summary>
    TX_ATTS_TX_CLEAR_OFFLINE = 0x00000002,
    /// <summary>
    /// Each attribute is a single bit. Test it with HasFlag or a mask, since a combined value
    /// equals none of the single names.
    /// </summary>
    TX_ATTS_TX_FAIL2_OFFLINE = 0x00000004,
    /// <summary>
    /// A further attribute bit would be 0x10, because 0x20 already belongs to EnableExtraInfo.
    /// </summary>
    TX_ATTS_HF_CAN = 0x00000008
}

/// <summary>
/// The possible writes to the resource status MSG_NOTIFY register.
/// </summary>
[Flags]
public enum ResourceStatusState : uint
{
    /// <summary>
    /// The ComLogicalLink is utilizing the resource.
    /// </summary>
    ResourceInUse = 0x0000001,
        
    /// <summary>
    /// The resource is unavailable.
    /// </summary>
    ResourceNotAvailable = 0x00000002,

    /// <summary>
    /// The transmit queue is locked.
    /// </summary>
    TransmitQueueLocked = 0x00000004,

    /// <summary>
    /// The physical ComParameters are locked.
    /// </summary>
    PhysicalComParamLocked = 0x00000008,
}

/// <summary>
/// Enumerator used for controlling serialization of ComLogicalLink resource locks.
/// </summary>
[Flags]
public enum ResourceLock : uint
{
    /// <summary>
    /// No locks.
    /// </summary>
    None = 0x00000000,
    /// <summary>
    /// ComLogicalLink lock of Physical ComParameters.
    /// </summary>
    ComParameters = 0x00000001,
    /// <summary>
    /// ComLogicalLink lock of the transmit queue.
    /// </summary>
    TransmitQueue = 0x00000002,
}

/// <summary>
/// Receive Message flags. Each receive flag value is applied to a specific 
/// bit in the J2534 RxStatus parameter to describe a property of a received 
/// message.
/// </summary>
[Flags]
public enum ReceiveFlags : uint
{
    /// <summary>
    /// This value is returned if neither of the receive flags are true.
    /// </summary>
    None = 0x00000000,
        
    /// <summary>
    /// This message is a remote message with no data. 
    /// </summary>
    RemoteFrame = 0x0000080,

    /// <summary>
    /// The received CAN signal is recognized as a single-wire CAN signal in high-voltage mode.
    /// </summary>
    SingleWireCanHighVoltage = 0x00000100,

    /// <summary>
    /// A change in ECU timing has occurred.
    /// </summary>
    EcuTimingChange = 0x00000200,

    /// <summary>
    /// A speed change has occurred. 
    /// </summary>
    SpeedChangeEvent = 0x00000400,

    /// <summary>
    /// Received CAN signal is a 29-bit Extended ID Format.
    /// </summary>
    Can29BitId = 0x00010000,

    /// <summary>
    /// Transmitted message ACK.
    /// </summary>
    TransmitMessageType = 0x01000000,
        
    /// <summary>
    /// The start of a message is indicated.
    /// </summary>
    StartOfMessage = 0x02000000,
        
    /// <summary>
    /// A break has been received on the bus.
    /// </summary>
    ReceiveBreak = 0x04000000,

    /// <summary>
    /// The message was received due to the CAN controller not receiving the
    /// ACK bit
    /// </summary>
    TransmitIndication = 0x08000000,

    /// <summary>
    /// Indication of an ISO 15765 CAN padding error.
    /// </summary>
    Iso15765PaddingError = 0x10000000,
        
    /// <summary>
    /// RxStatus notification of ISO 15765 CAN segmentation.
    /// </summary>
    CanSegmentation = 0x40000000,
        
    /// <summary>
    /// RxStatus notification of ISO 15765 Address Type.
    /// </summary>
    Iso15765AddressType = 0x80000000,

    // The result that confirms the transmission of a request (CP_TransmitIndEnable), under the scan sequences' names.
    Timeout = TransmitIndication,
    /// <summary>
    /// Timeout, AllowNfToBeGenerated and TransmitIndication are the same bit, 0x08000000, so
    /// HasFlag on any of them gives the same result. ToString of that bit may print any of the
    /// three names.
    /// </summary>
    AllowNfToBeGenerated = TransmitIndication
}

/// <summary>
/// The timestamp indicator values
/// </summary>
public enum TimestampIndicator : uint
{
    /// <summary>
    /// No information provided.
    /// </summary>
    None = 0x0,
        
    /// <summary>
    /// Time is of the end of transmission of the end of frame and the 3 
    /// required IFS bits on a CAN bus.
    /// </summary>
    TransmitMessageDone = 0x40,

    /// <summary>
    /// Time is the start of frame bit for a received CAN message.
    /// </summary>
    StartMessage = 0x100
}

/// <summary>
/// Response type, positive or negative.
/// </summary>
[Serializable]
public enum ResponseType : uint
{
    /// <summary>
    /// Response is positive.
    /// </summary>
    Positive = 0,
        
    /// <summary>
    /// Response is negative.
    /// </summary>
    Negative = 1,

    /// <summary>
    /// Positive is 0, so a default or unset ResponseType reads as both Positive and
    /// PositiveResponse.
    /// </summary>
    PositiveResponse = Positive,
    /// <summary>
    /// FlowControl equals Negative (1), so a check for Negative also matches FlowControl. The two
    /// cannot be told apart once stored or serialized as the underlying uint.
    /// </summary>
    FlowControl = Negative
}
