namespace Velbebex.Automotive.OBD.J2534;

public enum PassThruError
{
    NoError = 0,

    NotSupported = 0x01,

    InvalidChannelID = 0x02,

    InvalidProtocolID = 0x03,

    NullParameter = 0x04,

    InvalidIoctlValue = 0x05,

    InvalidFlags = 0x06,

    Failed = 0x07,

    DeviceNotConnected = 0x08,

    Timeout = 0x09,

    InvalidMsg = 0x0A,

    InvalidTimeInterval = 0x0B,

    ExceededLimit = 0x0C,

    InvalidMsgID = 0x0D,

    DeviceInUse = 0x0E,

    InvalidIoctlID = 0x0F,

    BufferEmpty = 0x10,

    BufferFull = 0x11,

    BufferOverflow = 0x12,

    PinInvalid = 0x13,

    ChannelInUse = 0x14,

    MsgProtocolID = 0x15,

    InvalidFilterID = 0x16,

    NoFlowControl = 0x17,

    NotUnique = 0x18,

    InvalidBaudrate = 0x19,

    InvalidDeviceID = 0x1A,

    InvalidKeyword = 0x1B,

    FunctionLibraryNotFound = 0x1C,

    ApiOpenDeviceCallFailed = 0x1D,

    AddressNotClaimed = 0x00010000
}
