namespace Velbebex.VehicleCommunications.Rp1210;

/// <summary>
/// Definitions of the constants used for message transmission in RP1210.
/// </summary>
public static class Rp1210Constants
{
    /// <summary>
    /// Non-blocking Mode I/O.
    /// </summary>
    public const short NonBlockingIo = 0;

    /// <summary>
    /// Blocking Mode I/O.
    /// </summary>
    public const short BlockingIo = 1;

    /// <summary>
    /// The error code for when an RP1210 adapter is unable to claim its J1939
    /// address.
    /// </summary>
    public const int AddressLostError = 153;

    /// <summary>
    /// The null address, whereby the J1939 source address is set to 254.
    /// If an application needs to transmit messages but does not require certifying its J1939 
    /// address through successful address claims, it can set its source address to the null address.
    /// </summary>
    public const int NullAddress = 254;

    /// <summary>
    /// Global address, which results in 255 as the J1939 destination address on RP1210.
    /// An application wishing to send a message addressed to 255 that does not otherwise contain 
    /// destination information uses the global address. 
    /// </summary>
    public const int GlobalAddress = 255;

    /// <summary>
    /// Block until the operation is done.
    /// </summary>
    public const int BlockUntilDone = 0;

    /// <summary>
    /// Post a message when the operation is done.
    /// </summary>
    public const int PostMessage = 1;

    /// <summary>
    /// Return before the operation is complete.
    /// </summary>
    public const int ReturnBeforeCompletion = 2;

    /// <summary>
    /// The maximum size of the data of a J1939 message.
    /// </summary>
    public const int MaximumMessageDataSizeForAJ1939Message = 1785;
}

/// <summary>
/// Defines the constants used to define RP1210 ioctl commands.
/// </summary>
public enum Rp1210Command
{
    /// <summary>
    /// ResetHardwareDevice
    /// </summary>
    ResetDevice = 0,

    /// <summary>
    /// SetAllFiltersStatesToPass
    ///
    /// Sets all the Rx filter states to "pass all" when used with the SendCommand procedure prior to 
    /// performing any filtering.
    /// </summary>
    SetAllFiltersStatesToPass = 3,

    /// <summary>
    /// SetMessageFilteringForJ1939
    ///
    /// Enables filtering for J1939 messages based on client ID and message filter ID when used with 
    /// the SendCommand procedure.
    /// </summary>
    SetMessageFilteringForJ1939 = 4,

    /// <summary>
    /// SetMessageFilteringForCAN
    ///
    /// Enables filtering for CAN messages based on client ID and message filter ID when used with the 
    /// SendCommand procedure.
    /// </summary>
    SetMessageFilteringForCan = 5,

    /// <summary>
    /// SetMessageFilteringForJ1708
    ///
    /// Enables filtering for J1708 messages based on client ID and message filter ID when used with the 
    /// SendCommand procedure.
    /// </summary>
    SetMessageFilteringForJ1708 = 7,

    /// <summary>
    /// SetMessageFilteringForJ1850
    ///
    /// Enables filtering for J1850 messages based on client ID and message filter ID when used with the 
    /// SendCommand procedure.
    /// </summary>
    SetMessageFilteringForJ1850 = 8,
        
    /// <summary>
    /// SetMessageFilteringForIso15765
    ///
    /// Enables filtering for ISO-15765 messages based on client ID and message filter ID when used with the 
    /// SendCommand procedure.
    /// </summary>
    SetMessageFilteringForIso15765 = 9,
    
    /// <summary>
    /// GenericDriverCommand.
    /// </summary>
    GenericDriverCommand = 14,
        
    /// <summary>
    /// SetJ1708Mode
    /// </summary>
    SetJ1708Mode = 15,
        
    /// <summary>
    /// EchoTransmittedMessages
    /// </summary>
    EchoTransmittedMessages = 16,
        
    /// <summary>
    /// SetAllFiltersStatesToDiscard
    ///
    /// Sets all the Rx filter states to "discard all" when used with the SendCommand procedure prior to 
    /// performing any filtering.
    /// </summary>
    SetAllFiltersStatesToDiscard = 17,
        
    /// <summary>
    /// SetMessageReceive
    /// </summary>
    SetMessageReceive = 18,
        
    /// <summary>
    /// J1939ProtectAddress
    /// </summary>
    ProtectJ1939Address = 19,
        
    /// <summary>
    /// SetBroadcastForJ1708
    /// </summary>
    SetBroadcastForJ1708 = 20,
        
    /// <summary>
    /// SetBroadcastForCAN
    /// </summary>
    SetBroadcastForCan = 21,
        
    /// <summary>
    /// SetBroadcastForJ1939
    /// </summary>
    SetBroadcastForJ1939 = 22,
        
    /// <summary>
    /// SetBroadcastForJ1850
    /// </summary>
    SetBroadcastForJ1850 = 23,
        
    /// <summary>
    /// SetJ1708FilterType
    /// </summary>
    SetJ1708FilterType = 24,
        
    /// <summary>
    /// SetJ1939FilterType
    /// </summary>
    SetJ1939FilterType = 25,
        
    /// <summary>
    /// SetCANFilterType
    /// </summary>
    SetCanFilterType = 26,
        
    /// <summary>
    /// SetJ1939InterpacketTime
    /// </summary>
    SetJ1939InterpacketTime = 27,
        
    /// <summary>
    /// SetMaxErrorMsgSize
    /// </summary>
    SetMaxErrorMsgSize = 28,
        
    /// <summary>
    /// DisAllowFurtherConnections
    /// </summary>
    DisallowFurtherConnections = 29,
        
    /// <summary>
    /// SetJ1850FilterType
    /// </summary>
    SetJ1850FilterType = 30,

    /// <summary>
    /// ReleaseJ1939Address
    /// </summary>
    ReleaseJ1939Address = 31,
        
    /// <summary>
    /// SetISO15765FilterType.
    /// </summary>
    SetIso15765FilterType = 32,
        
    /// <summary>
    /// SetBroadcastForISO15765.
    /// </summary>
    SetBroadcastForIso15765 = 33,
        
    /// <summary>
    /// SetISO15765FlowControl.
    /// </summary>
    SetIso15765FlowControl = 34,
        
    /// <summary>
    /// ClearISO15765FlowControl.
    /// </summary>
    ClearIso15765FlowControl = 35,
        
    /// <summary>
    /// SetISO15765LinkType.
    /// </summary>
    SetIso15765LinkType = 36,
        
    /// <summary>
    /// SetJ1939Baud
    /// </summary>
    SetJ1939Baud = 37,
        
    /// <summary>
    /// SetISO15765Baud
    /// </summary>
    SetIso15765Baud = 38,
        
    /// <summary>
    /// FlushTXRXBuffers
    /// </summary>
    FlushTxRxBuffers = 39,
        
    /// <summary>
    /// SetBroadcastForKWP2000
    /// </summary>
    SetBroadcastForKwp2000 = 41,
        
    /// <summary>
    /// SetBroadcastForISO9141
    /// </summary>
    SetBroadcastForIso9141 = 42,
        
    /// <summary>
    /// GetProtocolConnectionSpeed
    /// </summary>
    GetProtocolConnectionSpeed = 45,
        
    /// <summary>
    /// SetISO9141KWP2000Mode
    /// </summary>
    SetIso9141Kwp2000Mode = 46,
        
    /// <summary>
    /// SetCANBaud
    /// </summary>
    SetCanBaud = 47,
        
    /// <summary>
    /// IOCommandGetWirelessState
    ///
    /// Gets the wireless state to determine if signal strength levels are indicating that the Refresh Forward 
    /// Socket is currently receiving wireless data.
    /// </summary>
    GetWirelessState = 48,
    
    /// <summary>
    /// SetBlockTimeout
    /// </summary>
    SetBlockTimeout = 0xD7,
        
    /// <summary>
    /// SetJ1708Baud
    /// </summary>
    SetJ1708Baud = 0x131,

    // The same commands under their RP1210 names.
    CLIENT_MESSAGE_FILTERING_CONTROL_PASS_ALL = SetAllFiltersStatesToPass,
    /// <summary>
    /// The RP1210-named aliases below carry exactly the same values as the members they name: 4,
    /// 16, 17, 19 and 25. Because the values repeat, a switch cannot list both names of one value
    /// as case labels. ToString on such a value returns one of the matching names, and which one is
    /// not specified.
    /// </summary>
    CLIENT_MESSAGE_FILTERING_CONTROL_ADD_J1939_MESSAGE_FILTER = SetMessageFilteringForJ1939,
    /// <summary>
    /// Equal to EchoTransmittedMessages, which is 16.
    /// </summary>
    ECHO_TRANSMITTED_MESSAGES = EchoTransmittedMessages,
    /// <summary>
    /// Equal to SetAllFiltersStatesToDiscard, which is 17.
    /// </summary>
    CLIENT_MESSAGE_FILTER_CONTROL_DISCARD_ALL = SetAllFiltersStatesToDiscard,
    /// <summary>
    /// Equal to ProtectJ1939Address, which is 19.
    /// </summary>
    PROTECT_J1939_ADDRESS = ProtectJ1939Address,
    /// <summary>
    /// Equal to SetJ1939FilterType, which is 25, so passing either name sends the same command
    /// code.
    /// </summary>
    PASS_MESSAGE_FILTER_TYPE = SetJ1939FilterType
}

/// <summary>
/// Defines the connection types support by RP1210.
/// </summary>
public enum Rp1210ProtocolConnection
{
    /// <summary>
    /// CAN.
    /// </summary>
    CAN,
    
    /// <summary>
    /// J2284.
    /// </summary>
    J2284,
    
    /// <summary>
    /// J1939
    /// </summary>
    J1939,
    
    /// <summary>
    /// ISO15765.
    /// </summary>
    ISO15765,
    
    /// <summary>
    /// J1708.
    /// </summary>
    J1708,
    
    /// <summary>
    /// PLC.
    /// </summary>
    PLC,
    
    /// <summary>
    /// J1850_104k.
    /// </summary>
    J1850_104k,
    
    /// <summary>
    /// J1850_416k.
    /// </summary>
    J1850_416k,
    
    /// <summary>
    /// ISO9141.
    /// </summary>
    ISO9141,
    
    /// <summary>
    /// KWP2000.
    /// </summary>
    KWP2000
}

/// <summary>
/// The RP1210B filter types.
/// </summary>
public enum Rp1210bFilterType
{
    /// <summary>
    /// Inclusive filter.
    /// </summary>
    Inclusive,

    /// <summary>
    /// Exclusive filter.
    /// </summary>
    Exclusive
}

/// <summary>
/// All the RP1210 error codes, which are returned from RP1210 procedures
/// and callback messages.
/// </summary>
public enum Rp1210ErrorCode
{
    /// <summary>
    /// RP1210_ERR_NO_ERRORS
    /// </summary>
    NoErrors,

    /// <summary>
    /// RP1210_ERR_DLL_NOT_INITIALIZED
    /// </summary>
    DllNotInitialized = 128,
        
    /// <summary>
    /// RP1210_ERR_INVALID_CLIENT_ID
    /// </summary>
    InvalidClientId,
        
    /// <summary>
    /// RP1210_ERR_CLIENT_ALREADY_CONNECTED
    /// </summary>
    ClientAlreadyConnected,
        
    /// <summary>
    /// RP1210_ERR_CLIENT_AREA_FULL
    /// </summary>
    ClientAreaFull,

    /// <summary>
    /// RP1210_ERR_FREE_MEMORY
    /// </summary>
    FreeMemory,
        
    /// <summary>
    /// RP1210_ERR_NOT_ENOUGH_MEMORY
    /// </summary>
    NotEnoughMemory,
        
    /// <summary>
    /// RP1210_ERR_INVALID_DEVICE
    /// </summary>
    InvalidDevice,
        
    /// <summary>
    /// RP1210_ERR_DEVICE_IN_USE
    /// </summary>
    DeviceInUse,
        
    /// <summary>
    /// RP1210_ERR_INVALID_PROTOCOL
    /// </summary>
    InvalidProtocol,

    /// <summary>
    /// RP1210_ERR_TX_QUEUE_FULL
    /// </summary>
    TxQueueFull,
        
    /// <summary>
    /// RP1210_ERR_TX_QUEUE_CURRUPT
    /// </summary>
    TxQueueCorrupt,

    /// <summary>
    /// RP1210_ERR_RX_QUEUE_FULL
    /// </summary>
    RxQueueFull,

    /// <summary>
    /// RP1210_ERR_RX_QUEUE_CORRUPT
    /// </summary>
    RxQueueCorrupt,

    /// <summary>
    /// RP1210_ERR_MESSAGE_TOO_LONG
    /// </summary>
    MessageTooLong,
        
    /// <summary>
    /// RP1210_ERR_HARDWARE_NOT_RESPONDING
    /// </summary>
    HardwareNotResponding,
        
    /// <summary>
    /// RP1210_ERR_COMMAND_NOT_SUPPORTED
    /// </summary>
    CommandNotSupported,
        
    /// <summary>
    /// RP1210_ERR_INVALID_COMMAND
    /// </summary>
    InvalidCommand,
    
    /// <summary>
    /// RP1210_ERR_TX_MESSAGE_STATUS
    /// </summary>
    TxMessageStatus,

    /// <summary>
    /// RP1210_ERR_ADDRESS_CLAIM_FAILED
    /// </summary>
    AddressClaimFailed,

    /// <summary>
    /// RP1210_ERR_CANNOT_SET_PRIORITY
    /// </summary>
    CannotSetPriority,
        
    /// <summary>
    /// RP1210_ERR_CLIENT_DISCONNECTED
    /// </summary>
    ClientDisconnected,
        
    /// <summary>
    /// RP1210_ERR_CONNECT_NOT_ALLOWED
    /// </summary>
    ConnectNotAllowed,
        
    /// <summary>
    /// RP1210_ERR_CHANGE_MODE_FAILED
    /// </summary>
    ChangeModeFailed,
        
    /// <summary>
    /// RP1210_ERR_BUS_OFF
    /// </summary>
    BusOff,
        
    /// <summary>
    /// RP1210_ERR_COULD_NOT_TX_ADDRESS_CLAIMED
    /// </summary>
    CouldNotTxAddressClaimed,
        
    /// <summary>
    /// RP1210_ERR_ADDRESS_LOST
    /// </summary>
    AddressLost,
        
    /// <summary>
    /// RP1210_ERR_CODE_NOT_FOUND
    /// </summary>
    CodeNotFound,
        
    /// <summary>
    /// RP1210_ERR_BLOCK_NOT_ALLOWED
    /// </summary>
    BlockNotAllowed,
        
    /// <summary>
    /// RP1210_ERR_MULTIPLE_CLIENTS_CONNECTED
    /// </summary>
    MultipleClientsConnected,

    /// <summary>
    /// RP1210_ERR_ADDRESS_NEVER_CLAIMED
    /// </summary>
    AddressNeverClaimed,
        
    /// <summary>
    /// RP1210_ERR_WINDOW_HANDLE_REQUIRED
    /// </summary>
    WindowHandleRequired,

    /// <summary>
    /// RP1210_ERR_MESSAGE_NOT_SENT
    /// </summary>
    MessageNotSent,

    /// <summary>
    /// RP1210_ERR_MAX_NOTIFY_EXCEEDED
    /// </summary>
    MaxNotifyExceeded,

    /// <summary>
    /// RP1210_ERR_MAX_FILTERS_EXCEEDED
    /// </summary>
    MaxFiltersExceeded,

    /// <summary>
    /// RP1210_ERR_HARDWARE_STATUS_CHANGE
    /// </summary>
    HardwareStatusChange,

    /// <summary>
    /// RP1210_ERR_INI_FILE_NOT_IN_WINDIR
    /// </summary>
    IniFileNotInWinDir = 202,

    /// <summary>
    /// RP1210_ERR_INI_SECTION_NOT_FOUND
    /// </summary>
    IniSectionNotFound = 204,
        
    /// <summary>
    /// RP1210_ERR_INI_KEY_NOT_FOUND
    /// </summary>
    IniKeyNotFound,
        
    /// <summary>
    /// RP1210_ERR_INVALID_KEY_STRING
    /// </summary>
    InvalidKeyString,
        
    /// <summary>
    /// RP1210_ERR_DEVICE_NOT_SUPPORTED
    /// </summary>
    DeviceNotSupported,
        
    /// <summary>
    /// RP1210_ERR_INVALID_PORT_PARAM
    /// </summary>
    InvalidPortParam,
    
    /// <summary>
    /// RP1210_ERR_COMMAND_TIMED_OUT
    /// </summary>
    CommandTimedOut = 213,
        
    /// <summary>
    /// RP1210_ERR_OS_NOT_SUPPORTED
    /// </summary>
    OsNotSupported = 220,
        
    /// <summary>
    /// RP1210_ERR_COMMAND_QUEUE_IS_FULL
    /// </summary>
    CommandQueueIsFull = 222,
        
    /// <summary>
    /// RP1210_ERR_CANNOT_SET_CAN_BAUDRATE
    /// </summary>
    CannotSetCanBaudrate = 224,
        
    /// <summary>
    /// RP1210_ERR_CANNOT_CLAIM_BROADCAST_ADDRESS
    /// </summary>
    CannotClaimBroadcastAddress = 225,
        
    /// <summary>
    /// RP1210_ERR_OUT_OF_ADDRESS_RESOURCES
    /// </summary>
    OutOfAddressResources = 226,
             
    /// <summary>
    /// RP1210_ERR_ADDRESS_RELEASE_FAILED
    /// </summary>
    AddressReleaseFailed = 227,
        
    /// <summary>
    /// RP1210_ERR_COMM_DEVICE_IN_USE
    /// Description of Error: 
    /// The ClientConnect() function was not able to establish a connection due to the DeviceID or USB 
    /// Transceiver Model/Serial Number combination already being connected. This error is for API 3 and is 
    /// different than RP1210_ERR_DEVICE_IN_USE since that error would no longer be used once API 4 is 
    /// supported.
    /// The application this error message was received in must have an if clause similar to: 
    /// if (nErrorCode == 231 && 0 == (_stricmp(“RP1210A”.lpcMajVers, “3”))) 
    /// {
    ///     LogMsg(“RP1210_ERR_COMM_DEVICE_IN_USE”);
    /// }
    /// else
    /// {
    ///     //Handle all other error codes.
    /// }
    /// </summary>
    CommDeviceInUse = 230,
        
    /// <summary>
    /// RP1210_ERR_DATA_LINK_CONFLICT
    ///
    /// Description of Error:
    /// The ClientConnect() function was not able to change a bus baud rate after the first client connected
    /// on the hardware; however, the RP1210 Adapter could not change the baud rate due to a conflict with
    /// another active client connection (such as J1939 and J1587 simultaneously) on the bus which
    /// required different baud rates. The application this error message was received in must have an if
    /// clause similar to: 
    /// if (nErrorCode == 441 && 0 == (_stricmp(“RP1210A”.lpcMajVers, “3”)))
    /// {
    ///     LogMsg(“RP1210_ERR_DATA_LINK_CONFLICT”);
    /// }
    /// else
    /// {
    ///     //Handle all other error codes.
    /// } 
    /// Now once API 4.0 is supported, the below if clause can be added for error code 424.
    /// if (nErrorCode == RP1210_ERR_DATA_LINK_CONFLICT && nMajorVersion == ‘4’)
    /// {
    ///    LogMsg(“RP1210_ERR_DATA_LINK_CONFLICT”);    //Defined as 441 in all APIs
    /// }
    /// </summary>
    DataLinkConflict = 441,
        
    /// <summary>
    /// RP1210_ERR_ADAPTER_NOT_RESPONDING
    ///
    /// Description of Error:
    /// Application did not get a response from the USB Transceiver DLL. This is an indication of an error in
    /// the RP1210 or hardware firmware or possibly a memory leak due to a code flaw or bug. The USB
    /// Transceiver is not acting as expected. RP1210 Adapter vendors may also use
    /// RP1210_ERR_ADAPTER_NOT_RESPONDING for internal operations only.
    /// An application this error message is received in must have an if clause similar to:
    /// if (nErrorCode == 453 && nMajorVersion == ‘4’)
    /// {
    ///    LogMsg(“RP1210_ERR_ADAPTER_NOT_RESPONDING”);
    /// }
    /// else
    /// {
    ///     //Handle all other error codes.
    /// }
    /// </summary>
    AdapterNotResponding = 453,
        
    /// <summary>
    /// RP1210_ERR_CAN_BAUD_SET_NONSTANDARD
    ///
    /// Description of Error:
    /// The CAN Change Baud command needs to be changed to a Nonstandard Change Baud command:
    /// GetDeviceData/<Can/Can1>/BaudType
    /// If nonstandard baud rate is used, change “BaudType” to “Nonstandard Change Pdt CAN” instead of
    /// “Standard Change Pdt CAN”. “Standard Change Pdt CAN” changes the CAN Baud Rate with the
    /// SetAllFiltersStatesToDiscard command. This message may be deprecated in a later API to allow for
    /// broader range of command codes in GetDeviceData.
    /// </summary>
    CanBaudSetNonstandard = 454,
        
    /// <summary>
    /// RP1210_ERR_MULTIPLE_CONNECTIONS_NOT_ALLOWED_NOW
    /// </summary>
    MultipleConnectionsNotAllowedNow = 455,
        
    /// <summary>
    /// RP1210_ERR_J1708_BAUD_SET_NONSTANDARD
    ///
    /// Description of Error:
    /// The CAN Change Baud command needs to be changed to a Nonstandard Change Baud command:
    /// GetDeviceData/<Variant>/BaudType
    /// If nonstandard baud rate is used, change “BaudType” to “Nonstandard Change Pdt CAN” instead of
    /// “Standard Change Pdt CAN”. “Standard Change Pdt CAN” changes the CAN Baud Rate with the
    /// SetAllFiltersStatesToDiscard command. This message may be deprecated in a later API to allow for
    /// broader range of command codes in GetDeviceData.
    /// </summary>
    J1708BaudSetNonstandard = 456,
        
    /// <summary>
    /// RP1210_ERR_J1939_BAUD_SET_NONSTANDARD
    ///
    /// Description of Error:
    /// The CAN Change Baud command needs to be changed to a Nonstandard Change Baud command:
    /// GetDeviceData/<Variant>/BaudType
    /// If nonstandard baud rate is used, change “BaudType” to “Nonstandard Change Pdt CAN” instead of
    /// “Standard Change Pdt CAN”. “Standard Change Pdt CAN” changes the CAN Baud Rate with the
    /// SetAllFiltersStatesToDiscard command. This message may be deprecated in a later API to allow for
    /// broader range of command codes in GetDeviceData.
    /// </summary>
    J1939BaudSetNonstandard = 457,
        
    /// <summary>
    /// RP1210_ERR_ISO15765_BAUD_SET_NONSTANDARD
    ///
    /// Description of Error:
    /// The CAN Change Baud command needs to be changed to a Nonstandard Change Baud command:
    /// GetDeviceData/<Variant>/BaudType
    /// If nonstandard baud rate is used, change “BaudType” to “Nonstandard Change Pdt CAN” instead of
    /// “Standard Change Pdt CAN”. “Standard Change Pdt CAN” changes the CAN Baud Rate with the
    /// SetAllFiltersStatesToDiscard command. This message may be deprecated in a later API to allow for
    /// broader range of command codes in GetDeviceData.
    /// </summary>
    Iso15765BaudSetNonstandard = 458,
        
    /// <summary>
    /// RP1210_ERR_J1850_BAUD_SET_NONSTANDARD
    ///
    /// Description of Error:
    /// The CAN Change Baud command needs to be changed to a Nonstandard Change Baud command:
    /// GetDeviceData/<Variant>/BaudType
    /// If nonstandard baud rate is used, change “BaudType” to “Nonstandard Change Pdt CAN” instead of
    /// “Standard Change Pdt CAN”. “Standard Change Pdt CAN” changes the CAN Baud Rate with the
    /// SetAllFiltersStatesToDiscard command. This message may be deprecated in a later API to allow for
    /// broader range of command codes in GetDeviceData.
    /// </summary>
    J1850BaudSetNonstandard = 459,

    /// <summary>
    /// RP1210_ERR_INVALID_IOCTL_ID
    /// </summary>
    InvalidIoctlId = 600,

    /// <summary>
    /// RP1210_ERR_NULL_PARAMETER
    /// </summary>
    NullParameter,

    /// <summary>
    /// RP1210_ERR_HARDWARE_NOT_SUPPORTED
    /// </summary>
    HardwareNotSupported,

    /// <summary>
    /// RP1210_ERR_CANNOT_DETERMINE_BAUD_RATE
    /// </summary>
    CannotDetermineBaudRate,

    // The same codes under their RP1210 names.
    ERR_NO_ERRORS = NoErrors,
    /// <summary>
    /// Codes after DllNotInitialized = 128 have no explicit values and count up by one:
    /// InvalidClientId is 129, HardwareNotResponding is 142, AddressLost is 153 and
    /// HardwareStatusChange is 162. Inserting, removing or reordering a member in that run
    /// renumbers every later member up to IniFileNotInWinDir = 202. The same holds for the run
    /// after InvalidIoctlId = 600. These aliases, like the members, share values, so ToString on
    /// such a code may return either name.
    /// </summary>
    ERR_INVALID_CLIENT_ID = InvalidClientId,
    /// <summary>
    /// Equal to HardwareNotResponding, which is 142.
    /// </summary>
    ERR_HARDWARE_OPERATION_OR_BYTE_COUNT = HardwareNotResponding,
    /// <summary>
    /// Equal to AddressLost, which is 153, the same number as Rp1210Constants.AddressLostError. The
    /// two are separate definitions, so a change to one does not carry over to the other.
    /// </summary>
    ERR_ADDRESS_LOST = AddressLost
}

/// <summary>
/// A different debugging message to display if debugging is enabled.
/// </summary>
public enum Rp1210DebugLevel
{
    /// <summary>
    /// Not Supported (Parameter not used, returns -1 to API)
    /// </summary>
    NotSupported = -1,

    /// <summary>
    /// Debugging off.
    /// </summary>
    DebuggingOff,

    /// <summary>
    /// Connect and disconnect and errors.
    /// </summary>
    ConnectDisconnectAndErrors,

    /// <summary>
    /// Send Command calls
    /// </summary>
    SendCommandCalls,
        
    /// <summary>
    /// Advises the DLL to debug all sent messages
    /// </summary>
    AllSentMessages,
        
    /// <summary>
    /// Sent command calls, all sent and received messages 
    /// </summary>
    AllReceivedMessages
}

/// <summary>
/// Defines the debugging methods of writing debugging data.
/// </summary>
public enum Rp1210DebugMode
{
    /// <summary>
    /// Debug output overwrites an existing file. 
    /// </summary>
    Overwrite,

    /// <summary>
    /// Debug output appends an existing file with the debug data.
    /// </summary>
    Append
}

/// <summary>
/// Defines the different industry groups as per SAE J1939/1.
/// </summary>
public enum IndustryGroup
{
    /// <summary>
    /// Global
    /// </summary>
    Global,

    /// <summary>
    /// On-highway Equipment
    /// </summary>
    OnHighwayEquipment,
        
    /// <summary>
    /// Agricultural and Forestry Equipment
    /// </summary>
    AgriculturalAndForestryEquipment,
        
    /// <summary>
    /// Construction Equipment
    /// </summary>
    ConstructionEquipment,

    /// <summary>
    /// Marine
    /// </summary>
    Marine,

    /// <summary>
    /// Industrial - Process Control - Stationary
    /// </summary>
    IndustrialProcessControlStationary
}
