namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// The ComPrimitive types.
/// </summary>
public enum ComPrimitiveType : ushort
{
    /// <summary>
    /// Start communication.
    /// </summary>
    StartCommunication = 0x8001,

    /// <summary>
    /// Stop communication.
    /// </summary>
    StopCommunication = 0x8002,

    /// <summary>
    /// Update a parameter.
    /// </summary>
    UpdateParameter = 0x8003,

    /// <summary>
    /// Send and receive.
    /// </summary>
    SendReceive = 0x8004,

    /// <summary>
    /// Delay.
    /// </summary>
    Delay = 0x8005,

    /// <summary>
    /// Restore a parameter.
    /// </summary>
    RestoreParameter = 0x8006,

    /// <summary>
    /// Request is SendReceive (0x8004), and the two long names equal UpdateParameter and
    /// RestoreParameter, so either spelling produces the same value.
    /// </summary>
    Request = SendReceive,
    UpdateCommunicationParameters = UpdateParameter,
    RestoreCommunicationParameterDefaults = RestoreParameter
}

/// <summary>
/// The object types of the D-PDU API.
/// </summary>
public enum ObjectType : ushort
{
    /// <summary>
    /// Protocol object.
    /// </summary>
    Protocol = 0x8021,

    /// <summary>
    /// Bus type object.
    /// </summary>
    BusType = 0x8022,

    /// <summary>
    /// IO control object.
    /// </summary>
    IoCtrl = 0x8023,

    /// <summary>
    /// ComParam object.
    /// </summary>
    ComParam = 0x8024,

    /// <summary>
    /// Pin type object.
    /// </summary>
    PinType = 0x8025,

    /// <summary>
    /// Resource object.
    /// </summary>
    Resource = 0x8026,

    /// <summary>
    /// Differs from ComParam only in letter case and has the same value, 0x8024.
    /// </summary>
    Comparam = ComParam
}

/// <summary>
/// The data types of a ComParameter.
/// </summary>
public enum ParameterDataType : uint
{
    /// <summary>
    /// Unsigned 8-bit number.
    /// </summary>
    PDU_PT_UNUM8 = 0x101,

    /// <summary>
    /// Signed 8-bit number.
    /// </summary>
    PDU_PT_SNUM8 = 0x102,

    /// <summary>
    /// Unsigned 16-bit number.
    /// </summary>
    PDU_PT_UNUM16 = 0x103,

    /// <summary>
    /// Signed 16-bit number.
    /// </summary>
    PDU_PT_SNUM16 = 0x104,

    /// <summary>
    /// Unsigned 32-bit number.
    /// </summary>
    PDU_PT_UNUM32 = 0x105,

    /// <summary>
    /// Signed 32-bit number.
    /// </summary>
    PDU_PT_SNUM32 = 0x106,

    /// <summary>
    /// Byte field.
    /// </summary>
    PDU_PT_BYTEFIELD = 0x107,

    /// <summary>
    /// Struct field.
    /// </summary>
    PDU_PT_STRUCTFIELD = 0x108,

    /// <summary>
    /// Long field.
    /// </summary>
    PDU_PT_LONGFIELD = 0x109,

    /// <summary>
    /// The PDU_PARAM_TYPE names map one to one onto the PDU_PT names. For example,
    /// PDU_PARAM_TYPE_STRUCT is 0x108 and PDU_PARAM_TYPE_ARRAY is the long field type 0x109.
    /// </summary>
    PDU_PARAM_TYPE_UINT8 = PDU_PT_UNUM8,
    PDU_PARAM_TYPE_INT8 = PDU_PT_SNUM8,
    PDU_PARAM_TYPE_UINT16 = PDU_PT_UNUM16,
    PDU_PARAM_TYPE_INT16 = PDU_PT_SNUM16,
    PDU_PARAM_TYPE_UINT32 = PDU_PT_UNUM32,
    PDU_PARAM_TYPE_INT32 = PDU_PT_SNUM32,
    PDU_PARAM_TYPE_BYTEFIELD = PDU_PT_BYTEFIELD,
    PDU_PARAM_TYPE_STRUCT = PDU_PT_STRUCTFIELD,
    PDU_PARAM_TYPE_ARRAY = PDU_PT_LONGFIELD
}

/// <summary>
/// Constant values of the D-PDU API.
/// </summary>
public static class PduConstants
{
    /// <summary>
    /// An undefined ID.
    /// </summary>
    public const uint PduIdUndefined = 0xFFFFFFFE;

    /// <summary>
    /// An undefined handle.
    /// </summary>
    public const uint PduHandleUndefined = 0xFFFFFFFF;
}

/// <summary>
/// Provides the ISO 22900 APIs found on the system.
/// </summary>
public interface IIso22900ApiProvider
{
    /// <summary>
    /// Discovers the APIs.
    /// </summary>
    /// <returns>The descriptors of the APIs.</returns>
    System.Collections.Generic.IEnumerable<Iso22900ApiDescriptor> DiscoverApi();
}
