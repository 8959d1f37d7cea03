namespace Velbebex.VehicleCommunications.Protocols.Iso14229;

/// <summary>
/// The service ID's as per ISO 14229-3
/// </summary>
public enum UdsResponseServiceId
{
    /// <summary>
    /// DiagnosticSessionControl
    /// </summary>
    DiagnosticSessionControl = 0x50,
    
    /// <summary>
    /// EcuReset.
    /// </summary>
    EcuReset = 0x51,
    
    /// <summary>
    /// ClearDiagnosticInformation
    /// </summary>
    ClearDiagnosticInformation = 0x54,
    
    /// <summary>
    /// ReadDtcInformation 
    /// </summary>
    ReadDtcInformation = 0x59,
    
    /// <summary>
    /// ReadDataByIdentifier 
    /// </summary>
    ReadDataByIdentifier = 0x62,
    
    /// <summary>
    /// ReadMemoryByAddress 
    /// </summary>
    ReadMemoryByAddress = 0x63,
    
    /// <summary>
    /// ReadScalingDataByIdentifier 
    /// </summary>
    ReadScalingDataByIdentifier = 0x64,
    
    /// <summary>
    /// SecurityAccess.
    /// </summary>
    SecurityAccess = 0x67,
    
    /// <summary>
    /// CommunicationControl
    /// </summary>
    CommunicationControl = 0x68,
    
    /// <summary>
    /// ReadDataByPeriodicIdentifier
    /// </summary>
    ReadDataByPeriodicIdentifier = 0x6A,
    
    /// <summary>
    /// DynamicallyDefineDataIdentifier
    /// </summary>
    DynamicallyDefineDataIdentifier = 0x6C,
    
    /// <summary>
    /// WriteDataByIdentifier
    /// </summary>
    WriteDataByIdentifier = 0x6E,
    
    /// <summary>
    /// InputOutputControlByIdentifier
    /// </summary>
    InputOutputControlByIdentifier = 0x6F,
    
    /// <summary>
    /// RoutineControl 
    /// </summary>
    RoutineControl = 0x71,
    
    /// <summary>
    /// RequestDownload 
    /// </summary>
    RequestDownload = 0x74,
    
    /// <summary>
    /// RequestUpload
    /// </summary>
    RequestUpload = 0x75,
    
    /// <summary>
    /// TransferData
    /// </summary>
    TransferData = 0x76,
    
    /// <summary>
    /// RequestTransferExit
    /// </summary>
    RequestTransferExit = 0x77,
    
    /// <summary>
    /// RequestFileTransfer 
    /// </summary>
    RequestFileTransfer = 0x78,
    
    /// <summary>
    /// TesterPresent
    /// </summary>
    TesterPresent = 0x7E,
    
    /// <summary>
    /// WriteMemoryByAddress 
    /// </summary>
    WriteMemoryByAddress = 0x7D,
    
    /// <summary>
    /// AccessTimingParameters
    /// </summary>
    AccessTimingParameters = 0xC3,
    
    /// <summary>
    /// SecuredDataTransmission
    /// </summary>
    SecuredDataTransmission = 0xC4,
    
    /// <summary>
    /// ControlDtcSettings 
    /// </summary>
    ControlDtcSettings = 0xC5,
    
    /// <summary>
    /// ResponseOnEvent
    /// </summary>
    ResponseOnEvent = 0xC6,
    
    /// <summary>
    /// LinkControl
    /// </summary>
    LinkControl = 0xC7
}
