using System;
using System.Linq;
using Velbebex.VehicleCommunications.Rp1210.VendorIniFiles;

namespace Velbebex.VehicleCommunications.Rp1210;

/// <summary>
/// Turns protocol choices and vendor capabilities into RP1210 connection-string text.
/// </summary>
public static class Rp1210ProtocolConnectionStringConverter
{
	/// <summary>
	/// Converts the protocol enumeration to the equivalent RP1210 connection string.
	/// </summary>
	/// <param name="protocol">Rp1210 Protocol.</param>
	/// <returns>RP-1210 connection string equivalent.</returns>
	/// <exception cref="T:System.ArgumentOutOfRangeException">Protocol not supported.</exception>
	public static string Convert(Rp1210ProtocolConnection protocol)
	{
		string result;
		switch (protocol)
		{
		case Rp1210ProtocolConnection.CAN:
			result = "CAN";
			break;
		case Rp1210ProtocolConnection.ISO15765:
			result = "ISO15765";
			break;
		case Rp1210ProtocolConnection.ISO9141:
			result = "ISO9141";
			break;
		case Rp1210ProtocolConnection.J1708:
			result = "J1708";
			break;
		case Rp1210ProtocolConnection.J1850_104k:
			result = "J1850_104k";
			break;
		case Rp1210ProtocolConnection.J1850_416k:
			result = "J1850_416k";
			break;
		case Rp1210ProtocolConnection.J1939:
			result = "J1939";
			break;
		case Rp1210ProtocolConnection.J2284:
			result = "J2284";
			break;
		case Rp1210ProtocolConnection.KWP2000:
			result = "KWP2000";
			break;
		case Rp1210ProtocolConnection.PLC:
			result = "PLC";
			break;
		// Unlisted values throw instead of returning an empty string, so an unknown protocol can
		// never become an empty protocol name.
		default:
			throw new ArgumentOutOfRangeException("protocol", protocol, null);
		}
		return result;
	}

	/// <summary>
	/// Creates a RP1210 J1939 connection string given the specified vendor supports J1939.
	/// </summary>
	/// <param name="vendorInformation">Vendor information.</param>
	/// <returns>
	/// Rp1210 J1939 connection string.<br />
	/// <see cref="F:System.String.Empty" /> if the vendor doesn't support J1939.
	/// </returns>
	public static string CreateAutoFormatIfSupported(VendorInformation vendorInformation)
	{
		// Only format 1 in the vendor's J1939 list enables automatic baud. A list of {1, 2} gives
		// ":Baud=Auto" and {2} gives an empty string. A null list makes Enumerable.Contains throw
		// ArgumentNullException.
		if (Enumerable.Contains(vendorInformation.J1939FormatsSupported, 1))
		{
			return ":Baud=Auto";
		}
		return string.Empty;
	}
}
