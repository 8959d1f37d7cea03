namespace Velbebex.VehicleCommunications.Iso22900.Files;

/// <summary>
/// An item that references an EID.
/// </summary>
public interface IReferenceItem
{
    /// <summary>
    /// Gets the EID.
    /// </summary>
    string Eid { get; }
}

/// <summary>
/// The enums for the standardized ProtocolShortName attribute of the 
/// PROTOCOL_REF element in the XML file.
/// </summary>
[System.SerializableAttribute()]
public enum StandardProtocolShortName
{
    /// <summary>
    /// ISO 14230-3 on ISO 14230-2
    /// </summary>
    ISO_14230_3_on_ISO_14230_2,
        
    /// <summary>
    /// ISO 14230-3 on ISO 15765-2
    /// </summary>
    ISO_14230_3_on_ISO_15765_2,
        
    /// <summary>
    /// ISO 15765-3 on ISO 15765-2
    /// </summary>
    ISO_15765_3_on_ISO_15765_2,
        
    /// <summary>
    /// ISO 14229-3 on ISO 15765-2
    /// </summary>
    ISO_14229_3_on_ISO_15765_2,
        
    /// <summary>
    /// SAE J2190 on ISO 14230-2
    /// </summary>
    SAE_J2190_on_ISO_14230_2,
        
    /// <summary>
    /// SAE J2190 on ISO 9141-2
    /// </summary>
    SAE_J2190_on_ISO_9141_2,
        
    /// <summary>
    /// SAE J2190 on ISO 15765-2
    /// </summary>
    SAE_J2190_on_ISO_15765_2,
        
    /// <summary>
    /// SAE J2190 on SAE J1850 VPW
    /// </summary>
    SAE_J2190_on_SAE_J1850_VPW,
        
    /// <summary>
    /// SAE J2190 on SAE J1850 PWM
    /// </summary>
    SAE_J2190_on_SAE_J1850_PWM,
        
    /// <summary>
    /// ISO 15031-5 on ISO 9141-2
    /// </summary>
    ISO_15031_5_on_ISO_9141_2,
        
    /// <summary>
    /// ISO 15041-5 on ISO-SAE J1850 VPW
    /// </summary>
    ISO_15041_5_on_ISO_SAE_J1850_VPW,
        
    /// <summary>
    /// ISO 15031-5 on ISO 15765-4
    /// </summary>
    ISO_15031_5_on_ISO_15765_4,

    /// <summary>
    /// ISO OBD on ISO 15765-4
    /// </summary>
    ISO_OBD_on_ISO_15765_4,
        
    /// <summary>
    /// ISO 15031-5 on SAE J1850 PWM
    /// </summary>
    ISO_15031_5_on_SAE_J1850_PWM,
        
    /// <summary>
    /// ISO 15031-5 on ISO 14230-4
    /// </summary>
    ISO_15031_5_on_ISO_14230_4,
        
    /// <summary>
    /// ISO 15031-5 on SAE J1939-73
    /// </summary>
    ISO_15031_5_on_SAE_J1939_73,
        
    /// <summary>
    /// ISO OBD on SAE J1939-73
    /// </summary>
    ISO_OBD_on_SAE_J1939_73,
        
    /// <summary>
    /// SAE J1939-73 on SAE J1939-21
    /// </summary>
    SAE_J1939_73_on_SAE_J1939_21,
        
    /// <summary>
    /// SAE J1587 on SAE J1708
    /// </summary>
    SAE_J1587_on_SAE_J1708,
        
    /// <summary>
    /// SAE J2610 on SAE J2610 SCI
    /// </summary>
    SAE_J2610_on_SAE_J2610_SCI,
        
    /// <summary>
    /// ISO 11898 RAW
    /// </summary>
    ISO_11898_RAW,
        
    /// <summary>
    /// ISO 11783-12 on ISO 11783-5
    /// </summary>
    ISO_11783_12_on_ISO_11783_5,
        
    /// <summary>
    /// ISO 14229-3 on ISO 15765-2 with ISO 11783-5
    /// </summary>
    ISO_14229_3_on_ISO_ISO_15765_2_with_ISO_11783_5,
        
    /// <summary>
    /// SAE J2190 on ISO 9141-2 and ISO 14230-2
    /// </summary>
    SAE_J2190_on_ISO_9141_2_and_ISO_14230_2,
        
    /// <summary>
    /// ISO 15031-5 on ISO 9141-2 and ISO 14230-4
    /// </summary>
    ISO_15031_5_on_ISO_9141_2_and_ISO_14230_4,
        
    /// <summary>
    /// ISO OBD on K-Line
    /// </summary>
    ISO_OBD_on_K_Line,
        
    /// <summary>
    /// SAE J2190 on SAE J1850
    /// </summary>
    SAE_J2190_on_SAE_J1850,
        
    /// <summary>
    /// ISO 15031-5 on SAE J1850
    /// </summary>
    ISO_15031_5_on_SAE_J1850,
        
    /// <summary>
    /// ISO 14229-5 on ISO 13400-2
    /// </summary>
    ISO_14229_5_on_ISO_13400_2,
        
    /// <summary>
    /// ISO OBD on SAE J1850
    /// </summary>
    ISO_OBD_on_SAE_J1850
}

/// <summary>
/// The standardized PinTypeShortName elements used in the PinType ShortName XML element.
/// </summary>
public enum StandardProtocolPinTypeShortName
{
    /// <summary>
    /// High voltage
    /// </summary>
    HI,

    /// <summary>
    /// Low voltage
    /// </summary>
    LOW,

    /// <summary>
    /// K pin
    /// </summary>
    K,

    /// <summary>
    /// L pin
    /// </summary>
    L,

    /// <summary>
    /// Transmit pin
    /// </summary>
    TX,
        
    /// <summary>
    /// Receive pin
    /// </summary>
    RX,
    
    /// <summary>
    /// CAN High pin
    /// </summary>
    PLUS,
    
    /// <summary>
    /// CAN Low pin
    /// </summary>
    MINUS,
    
    /// <summary>
    /// Single wire CAN pin
    /// </summary>
    SINGLEWIRE,
    
    /// <summary>
    /// Program voltage pin
    /// </summary>
    PROGV,

    /// <summary>
    /// Ignition clamp pin
    /// </summary>
    IGNITIONCLAMP
}
