using System.Runtime.InteropServices;

namespace Velbebex.Automotive.OBD
{
    /// <summary>The OBD-II protocols as the ELM327 protocol detection reports them, numbered as <see cref="ObdiiProtocol"/>.</summary>
    internal enum ObdiiJ2534ProtocolIdentifiers : byte
    {
        SAE_J1850_PWM = ObdiiProtocol.SAEJ1850PWM,
        SAE_J1850_VPW = ObdiiProtocol.SAEJ1850VPW,
        ISO9141_2 = ObdiiProtocol.ISO9141,
        ISO14230_4_KWP_REQUEST_RESPONSE = ObdiiProtocol.ISO14230,
        ISO15765 = ObdiiProtocol.ISO15765
    }
}

namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>Reads the error of the last failed Windows loader call (loading a vendor library).</summary>
    internal static class LibraryErrorReader
    {
        internal static uint ReadLastError() => (uint)Marshal.GetLastWin32Error();
    }

    /// <summary>Connect flags of PassThruConnect.</summary>
    internal enum ConnectFlags : uint
    {
        None = 0
    }

    /// <summary>Baud rates of PassThruConnect.</summary>
    internal enum SetupParameters : uint
    {
        Baud500k = 500000
    }

    /// <summary>Bytes and masks of the fixed-address ISO 15765 messages of <c>DiagnosticProtocolSession</c>.</summary>
    internal enum J2534ProtocolFlags : byte
    {
        CanIso1511765_11Bit = 0x00,
        SentAddress = 0x3F
    }

    /// <summary>Positions in the data of a received ISO 15765 message (after the 4 CAN ID bytes).</summary>
    internal enum ResponseDataOffset
    {
        Id = 4,
        Value = 5
    }

    /// <summary>Configuration parameters read and written with GET_CONFIG / SET_CONFIG.</summary>
    internal enum J2534PinId : byte
    {
        CanFormatReception = 0x80
    }
}

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    /// <summary>Positions of the mode (service) and PID bytes in an ISO 15765 message (after the 4 CAN ID bytes).</summary>
    internal static class Constants
    {
        internal const int PositionOfModeByte = 4;
        internal const int PositionOfPidByte = 5;
    }

    /// <summary>The UDS data identifiers read for the vehicle and product identification numbers.</summary>
    internal static class UdsEcuIdentifiers
    {
        internal const int Vin = 0xF190;
        internal const int Pin = 0xF18C;
    }

    /// <summary>Trace settings of the J2534 protocol connections.</summary>
    internal static class J2534Conversions
    {
        internal const bool EnterExitLoggingEnabled = true;
        internal const bool LoggingEnabled = false;
        internal const int sbcSourceId = 0;
    }
}
