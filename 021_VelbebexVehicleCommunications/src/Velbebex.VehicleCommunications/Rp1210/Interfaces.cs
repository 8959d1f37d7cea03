using System;
using System.Text;

namespace Velbebex.VehicleCommunications.Rp1210;

/// <summary>
/// Public methods implemented by the library.
/// </summary>
public interface IRp1210Library : IDisposable
{
    /// <summary>
    /// Gets a value indicating whether the library is open.
    /// </summary>
    public bool IsOpen { get; }
    
    /// <summary>
    /// Gets the library IL file name.
    /// </summary>
    public string LibraryFilename { get; }

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 1 (returns a client ID)
    /// </summary>
    short ClientConnect(
        short nDeviceId,
        string fpchProtocol,
        int lSendBuffer,
        int lReceiveBuffer,
        short nIsAppPacketizingIncomingMessages);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 2
    /// </summary>
    short ClientDisconnect(short nClientId);

    /// <summary>
    /// Closes the library file handle.
    /// </summary>
    void CloseLibrary();
    
    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 3
    /// </summary>
    short GetErrorMsg(
        short errorCode,
        StringBuilder fpchMessage);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 4
    /// </summary>
    short GetHardwareStatus(
        short nClientID,
        byte[] fpchClientInfo,
        short nInfoSize,
        short nBlockOnRequest);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 15
    /// </summary>
    short GetLastErrorMsg(
        short errorCode,
        out int subErrorCode,
        StringBuilder fpchMessage,
        short nClientID);

    /// <summary>
    /// Opens the library file handle.
    /// </summary>
    void OpenLibrary(string filename);

    /// <summary>
    /// This function can be used by the API and/or Device to read the
    /// version numbers for the API, DLL, and Device.
    /// </summary>
    short ReadDetailedVersion(
        short nClientID,
        StringBuilder fpchAPIVersionInfo,
        StringBuilder fpchDLLVersionInfo,
        StringBuilder fpchFWVersionInfo);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 7 (returns a client ID)
    /// </summary>
    short ReadMessage(
        short nClientId,
        byte[] fpchAPIMessage,
        short nBufferSize,
        short nBlockOnSend);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 11
    /// </summary>
    int SendCommand(Rp1210Command command, short nClientId);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 11
    /// </summary>
    int SendCommand(Rp1210Command command, short nClientId, byte[] fpchClientCommand);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 11
    /// </summary>
    int SendCommand(Rp1210Command command, short nClientId, byte[] fpchClientCommand, short nMessageSize);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 11
    /// </summary>
    int SendCommand(short nCommandNumber, short nClientId);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 11
    /// </summary>
    int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 11
    /// </summary>
    int SendCommand(short nCommandNumber, short nClientId, byte[] fpchClientCommand, short nMessageSize);

    /// <summary>
    /// RP1210A Interface Procedure
    /// Ordinal 6
    /// </summary>
    short SendMessage(
        short nClientId,
        byte[] fpchClientMessage,
        short nNotifyStatusOnTx,
        short nBlockOnSend);
}
