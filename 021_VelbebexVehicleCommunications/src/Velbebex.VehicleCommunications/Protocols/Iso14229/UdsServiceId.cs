namespace Velbebex.VehicleCommunications.Protocols.Iso14229;

/// <summary>
/// The service ID's as per ISO 14229-3
/// </summary>
public enum UdsServiceId
{
    /// <summary>
    /// DiagnosticSessionControl 
    /// </summary>
    DiagnosticSessionControl = 0x10,
    
    /// <summary>
    /// EcuReset
    /// </summary>
    EcuReset = 0x11,
    
    /// <summary>
    /// ClearDiagnosticInformation
    /// </summary>
    ClearDiagnosticInformation = 0x14,
    
    /// <summary>
    /// ReadDtcInformation
    /// </summary>
    ReadDtcInformation = 0x19,
    
    /// <summary>
    /// ReadDataByIdentifier
    /// </summary>
    ReadDataByIdentifier = 0x22,
    
    /// <summary>
    /// ReadMemoryByAddress 
    /// </summary>
    ReadMemoryByAddress = 0x23,
    
    /// <summary>
    /// ReadScalingDataByIdentifier
    /// </summary>
    ReadScalingDataByIdentifier = 0x24,
    
    /// <summary>
    /// SecurityAccess 
    /// </summary>
    SecurityAccess = 0x27,
    
    /// <summary>
    /// CommunicationControl
    /// </summary>
    CommunicationControl = 0x28,
    
    /// <summary>
    /// ReadDataByPeriodicIdentifier 
    /// </summary>
    ReadDataByPeriodicIdentifier = 0x2A,
    
    /// <summary>
    /// DynamicallyDefineDataIdentifier
    /// </summary>
    DynamicallyDefineDataIdentifier = 0x2C,
    
    /// <summary>
    /// WriteDataByIdentifier 
    /// </summary>
    WriteDataByIdentifier = 0x2E,
    
    /// <summary>
    /// InputOutputControlByIdentifier
    /// </summary>
    InputOutputControlByIdentifier = 0x2F,
    
    /// <summary>
    /// RoutineControl
    /// </summary>
    RoutineControl = 0x31,
    
    /// <summary>
    /// RequestDownload
    /// </summary>
    RequestDownload = 0x34,
    
    /// <summary>
    /// RequestUpload
    /// </summary>
    RequestUpload = 0x35,
    
    /// <summary>
    /// TransferData
    /// </summary>
    TransferData = 0x36,
    
    /// <summary>
    /// RequestTransferExit 
    /// </summary>
    RequestTransferExit = 0x37,
    
    /// <summary>
    /// RequestFileTransfer
    /// </summary>
    RequestFileTransfer = 0x38,
    
    /// <summary>
    /// TesterPresent
    /// </summary>
    TesterPresent = 0x3E,
    
    /// <summary>
    /// WriteMemoryByAddress
    /// </summary>
    WriteMemoryByAddress = 0x3D,
    
    /// <summary>
    /// AccessTimingParameters
    /// </summary>
    AccessTimingParameters = 0x83,
    
    /// <summary>
    /// SecuredDataTransmission
    /// </summary>
    SecuredDataTransmission = 0x84,
    
    /// <summary>
    /// ControlDtcSetting 
    /// </summary>
    ControlDtcSetting = 0x85,
    
    /// <summary>
    /// ResponseOnEvent
    /// </summary>
    ResponseOnEvent = 0x86,
    
    /// <summary>
    /// LinkControl
    /// </summary>
    LinkControl = 0x87,

    // The same services under the names the J2534 flows use, and the KWP2000 local identifier services.
    ECUReset = EcuReset,
    /// <summary>
    /// These spellings differ from the members above only in letter case and share their values, so
    /// a switch may list only one name of each pair.
    /// </summary>
    ReadDTCInformation = ReadDtcInformation,
    ControlDTCSetting = ControlDtcSetting,
    /// <summary>
    /// Same value as DynamicallyDefineDataIdentifier, 0x2C.
    /// </summary>
    DynamicallyDefineLocalIdentifier = DynamicallyDefineDataIdentifier,
    /// <summary>
    /// The local identifier services use values no other member has: 0x21, 0x30 and 0x3B.
    /// </summary>
    ReadDataByLocalIdentifier = 0x21,
    InputOutputControlByLocalIdentifier = 0x30,
    WriteDataByLocalIdentifier = 0x3B
}
