namespace Velbebex.VehicleCommunications.Rp1210.Exceptions;

/// <summary>
/// An RP1210 function returned an error code.
/// </summary>
[Serializable]
public abstract class Rp1210ErrorException : Exception
{
    protected Rp1210ErrorException(string operation, int errorCode)
        : base($"{operation} failed: {(Rp1210ErrorCode)errorCode} ({errorCode}).")
    {
        ErrorCode = errorCode;
    }

    /// <summary>
    /// Gets the RP1210 error code.
    /// </summary>
    public int ErrorCode { get; }
}

[Serializable]
public class ClientConnectFailedException(int errorCode) : Rp1210ErrorException("RP1210_ClientConnect", errorCode);

[Serializable]
public class SendCommandFailedException(int errorCode) : Rp1210ErrorException("RP1210_SendCommand", errorCode);

[Serializable]
public class GetHardwareStatusFailedException(int errorCode) : Rp1210ErrorException("RP1210_GetHardwareStatus", errorCode);

[Serializable]
public class ReadMessagesFailedException(int errorCode) : Rp1210ErrorException("RP1210_ReadMessage", errorCode);

/// <summary>
/// No J1939 source address could be claimed.
/// </summary>
[Serializable]
public class J1939AddressClaimFailedException(string message) : Exception(message);
