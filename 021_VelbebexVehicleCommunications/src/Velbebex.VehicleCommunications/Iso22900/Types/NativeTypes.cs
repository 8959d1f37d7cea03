/*
 * Internal declarations for the D-PDU API layer: function return codes, each carrying a
 * human-readable text in its Description attribute, and ushort or uint codes for link types,
 * connection modes, module requests, IO control commands and message modes, plus readonly structs
 * holding raw pointers into native buffers and frames. Many enums add alias members that reuse an
 * existing value, so Enum.ToString on such a value returns just one of the names that share it,
 * and which one is not specified.
 */
using System.ComponentModel;

/// <summary>
/// The D-PDU API function return codes.
/// </summary>
internal enum DpduErrorCode : uint
{
    /// <summary>
    /// NoError is zero, so default(DpduErrorCode) and an uninitialised field both read as NoError,
    /// as does the alias ERR_FCT_NO_ERR.
    /// </summary>
    [Description("No error for the function call.")]
    NoError = 0x00,

    [Description("Function call failed (generic failure).")]
    GenericFailure = 0x01,

    /// <summary>
    /// Values are sparse, grouped in steps of 0x10; a native code that is not listed still casts
    /// without error, but Enum.IsDefined returns false for it and it has no Description.
    /// </summary>
    [Description("Reserved by ISO 22900-2.")]
    ReservedByIso = 0x10,

    [Description("Communication between host and MVCI protocol module failed.")]
    HostCommunicationFailed = 0x11,

    [Description("The D-PDU API has not yet been constructed.")]
    ApiNotConstructed = 0x20,

    [Description("A Destruct was not called before another Construct.")]
    ApiNotDestructed = 0x21,

    [Description("The requested resource is in use.")]
    ResourceInUse = 0x30,

    [Description("Not used by ISO 22900-2.")]
    NotUsedFirst = 0x31,

    /// <summary>
    /// Both placeholders keep distinct values, 0x31 and 0x32, so each maps to its own member.
    /// </summary>
    [Description("Not used by ISO 22900-2.")]
    NotUsedSecond = 0x32,

    [Description("The ComLogicalLink cannot be in the Offline state to perform the requested operation.")]
    LinkOffline = 0x40,

    [Description("The ComLogicalLink must be in the Communication Started state to perform the requested operation.")]
    LinkNotStarted = 0x41,

    [Description("One or more of the parameters supplied in the function are invalid.")]
    InvalidParameter = 0x50,

    [Description("One or more of the handles supplied in the function are invalid.")]
    InvalidHandle = 0x60,

    [Description("One of the option values in Construct call is invalid.")]
    InvalidOption = 0x61,

    [Description("IOCTL command id not supported by the implementation of D-PDU.")]
    IoCtlNotSupported = 0x62,

    [Description("ComParam ID not supported by the implementation of D-PDU.")]
    ComParamNotSupported = 0x63,

    [Description("Physical ComParam cannot be changed because it is locked by another ComLogicalLink.")]
    PhysicalComParamLocked = 0x64,

    [Description("The ComLogicalLink's transmit queue is full; the ComPrimitive could not be queued.")]
    TransmitQueueFull = 0x70,

    [Description("No more event items are available to be read from the requested queue.")]
    NoMoreEventItems = 0x71,

    [Description("The voltage value supplied in the IOCTL call is not supported by the MVCI protocol module.")]
    UnsupportedVoltage = 0x80,

    [Description("The specified pin/resource are not supported by the Module for the IOCTL call.")]
    UnsupportedPin = 0x81,

    [Description("The cable attached to the Module is of an unknown type.")]
    UnknownCableType = 0x82,

    [Description("No cable is detected by the Module.")]
    NoCableDetected = 0x83,

    [Description("The ComLogicalLink is already in the ComLogicalLinkOnline state.")]
    LinkAlreadyOnline = 0x84,

    [Description("Physical ComParams cannot be changed as a temporary ComParam.")]
    TemporaryPhysicalComParam = 0x90,

    [Description("The resource is already locked.")]
    ResourceAlreadyLocked = 0xA0,

    [Description("The ComLogicalLink's resource is currently locked by another ComLogicalLink.")]
    ResourceLockedByOtherLink = 0xA1,

    [Description("The resource is already in the unlocked state.")]
    ResourceAlreadyUnlocked = 0xA2,

    [Description("The module is not in the ModuleReady state.")]
    ModuleNotReady = 0xA3,

    [Description("The API software is older than the MVCI protocol module software.")]
    ApiOlderThanModule = 0xA4,

    [Description("The MVCI protocol module software is older than the API software.")]
    ModuleOlderThanApi = 0xA5,

    [Description("The requested Pin is not routed by the supported cable.")]
    PinNotRouted = 0xA6,

    // The same codes under the names the callers use.
    ERR_FCT_NO_ERR = NoError,
    /// <summary>
    /// These three aliases equal NoMoreEventItems (0x71), so a switch may carry a case label for
    /// only one of the four names; two of them would be duplicate case labels and fail to compile.
    /// </summary>
    EventQueueEmpty = NoMoreEventItems,
    BufferEmpty = NoMoreEventItems,
    EndOfSequence = NoMoreEventItems
}

/// <summary>
/// The VCI link types.
/// </summary>
internal enum VciLinkType : ushort
{
    Primary = 0x0801,
    Secondary = 0x0802,
}

/// <summary>
/// The connection modes.
/// </summary>
internal enum ConnectionMode : uint
{
    Standard = 0x01,
    Extended = 0x02,
    /// <summary>
    /// Each broadcast mode is its base mode with 0x10 added: Standard 0x01 becomes 0x11 and
    /// Extended 0x02 becomes 0x12.
    /// </summary>
    StandardBroadcast = 0x11,
    ExtendedBroadcast = 0x12,
}

/// <summary>
/// The requests that can be made of a module.
/// </summary>
internal enum ModuleRequestType : ushort
{
    Connect = 0x8070,
    Disconnect = 0x8071,
    Reset = 0x8072,

    // The same information codes under their ISO 22900 meaning.
    ModuleListModified = Connect,                    // PDU_INFO_MODULE_LIST_CHG
    SystemConditionChanged = Disconnect,             // PDU_INFO_RSC_LOCK_CHG
    ComParameterChanged = Reset,                     // PDU_INFO_PHYS_COMPARAM_CHG
    /// <summary>
    /// Unlike the three aliases above it, DeviceTimedOut has its own value, 0x8073, which follows
    /// Reset at 0x8072.
    /// </summary>
    DeviceTimedOut = 0x8073
}

/// <summary>
/// The IO control command IDs.
/// </summary>
internal enum PduIoCtlId : ushort
{
    /// <summary>
    /// The high byte groups the commands: 0x10 for version, status and voltage, 0x13 for ComParams,
    /// 0x14 to 0x17 for resources and 0x18 for the cable.
    /// </summary>
    ReadVersion = 0x1000,
    WriteVersion = 0x1001,
    ReadStatus = 0x1002,
    WriteStatus = 0x1003,
    ReadVoltage = 0x1004,
    WriteVoltage = 0x1005,
    ReadPin = 0x1100,
    ReadBusType = 0x1200,
    ComParamRead = 0x1300,
    ComParamWrite = 0x1301,
    ComParamRestore = 0x1302,
    ComParamList = 0x1303,
    ResourceLock = 0x1400,
    ResourceUnlock = 0x1500,
    ResourceStatus = 0x1600,
    ResourceList = 0x1700,
    CableRead = 0x1800,
    CableWrite = 0x1801,
    CableStatus = 0x1802,
    CableReset = 0x1803,

    // The item types (T_PDU_IT) under the names the callers use.
    SequenceArray = ReadPin,                         // PDU_IT_RSC_STATUS
    ParameterBlock = ReadBusType,                    // PDU_IT_PARAM
    Result = ComParamRead,                           // PDU_IT_RESULT
    Status = ComParamWrite,                          // PDU_IT_STATUS
    /// <summary>
    /// ModuleStatusEvent and Status both equal ComParamWrite (0x1301). In the same way Error,
    /// ErrorData and EventItemError all equal 0x1302, and Info, EventMessage and
    /// EventItemResourceStatus all equal 0x1303.
    /// </summary>
    ModuleStatusEvent = ComParamWrite,
    Error = ComParamRestore,                         // PDU_IT_ERROR
    ErrorData = ComParamRestore,
    EventItemError = ComParamRestore,
    Info = ComParamList,                             // PDU_IT_INFO
    EventMessage = ComParamList,
    EventItemResourceStatus = ComParamList,
    ItemArray = ResourceUnlock,                      // PDU_IT_RSC_CONFLICT
    StatusArray = ResourceStatus,                    // PDU_IT_MODULE_ID
    RecordArray = ResourceList                       // PDU_IT_UNIQUE_RESP_ID_TABLE
}

/// <summary>
/// The message modes.
/// </summary>
internal enum PduMessageMode : uint
{
    /// <summary>
    /// Normal is zero, so it is the mode of a default value.
    /// </summary>
    Normal = 0,
    Flagged = 1,
    Extended = 2,
}

/// <summary>
/// A source that has a default IO control command.
/// </summary>
internal interface IIoCtlSource
{
    PduIoCtlId DefaultIoCtl { get; }
}

/// <summary>
/// A native buffer description.
/// </summary>
internal readonly struct PduBufferInfo
{
    /// <summary>
    /// The struct has no constructor, so new PduBufferInfo() leaves both counts at 0 and both
    /// pointers null.
    /// </summary>
    public readonly uint ByteCount;
    public readonly uint Capacity;
    /// <summary>
    /// Reading through these pointers needs an unsafe context. readonly fixes only the pointer
    /// field itself, not the memory it points to.
    /// </summary>
    public readonly unsafe void* DataPointer;
    public readonly unsafe void* StatusPointer;
}

/// <summary>
/// A native frame description.
/// </summary>
internal readonly struct PduFrameInfo
{
    /// <summary>
    /// The fields are laid out in declaration order. The pointers and the nint Handle take 4 bytes
    /// in a 32-bit process and 8 bytes in a 64-bit one, so the struct's size and field offsets
    /// depend on the bitness of the process.
    /// </summary>
    public readonly uint Id;
    public readonly unsafe uint* IdPointer;
    public readonly uint Length;
    public readonly uint AcceptanceId;
    public readonly uint Timestamp;
    public readonly unsafe uint* TimestampPointer;
    public readonly uint Offset;
    public readonly uint Padding;
    public readonly nint Handle;
    public readonly uint Count;
    public readonly unsafe byte* PayloadPointer;
}

/// <summary>
/// A range of integers.
/// </summary>
internal struct IntRange
{
    /// <summary>
    /// The fields are mutable, and nothing makes Minimum stay at or below Maximum. A default value
    /// is the range 0 to 0.
    /// </summary>
    public int Minimum;
    public int Maximum;
}
