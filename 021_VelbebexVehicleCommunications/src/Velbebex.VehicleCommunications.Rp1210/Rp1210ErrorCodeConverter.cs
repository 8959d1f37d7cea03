/*
 * Maps each RP1210 error code enum value to a fixed English description with a single switch, so
 * callers can show a readable message without asking the loaded driver library. Ok and any value
 * with no case both give an empty string, so an empty result cannot tell success apart from an
 * unrecognized code. The class has no state, and the lookup is the same on every call.
 */
using System;

namespace Velbebex.VehicleCommunications.Rp1210;

public static class Rp1210ErrorCodeConverter
{
	/// <summary>
	/// The result depends only on the argument, and no branch throws. Any integer cast to
	/// Rp1210ErrorCode therefore gets a string back, never an exception, even if it matches no
	/// named member.
	/// </summary>
	public static string ConvertErrorCodeToMessage(Rp1210ErrorCode errorCode)
	{
		string result;
		// Every case assigns result and breaks, so control always reaches the single return at the
		// end.
		switch (errorCode)
		{
		// Success has no message. The empty string here is the same value the default branch
		// returns.
		case Rp1210ErrorCode.Ok:
			result = "";
			break;
		case Rp1210ErrorCode.Already:
			result = "Protocol already connected, ignored.";
			break;
		case Rp1210ErrorCode.ServerErr:
			result = "Server had a problem connecting to device.";
			break;
		case Rp1210ErrorCode.NoHandler:
			result = "Server could not find the communications layer library.";
			break;
		case Rp1210ErrorCode.FailedHdwInit:
			result = "Failed to initialize the devices data link.";
			break;
		case Rp1210ErrorCode.ClientMax:
			result = "Too many connections to the device by the program.";
			break;
		case Rp1210ErrorCode.InvalidClientId:
			result = "Client ID Invalid, not connected.";
			break;
		case Rp1210ErrorCode.InvalidMessageSize:
			result = "Outgoing Message size is invalid.";
			break;
		case Rp1210ErrorCode.TransmitBufferFull:
			result = "Transmit buffer (device driver) is full.";
			break;
		case Rp1210ErrorCode.ReadBufferEmpty:
			result = "Read buffer (device driver) is empty.";
			break;
		case Rp1210ErrorCode.TransmitError:
			result = "Transmit error (device driver) of message.";
			break;
		case Rp1210ErrorCode.NoClients:
			result = "No clients connected to the physical device.";
			break;
		case Rp1210ErrorCode.ConnectionRequired:
			result = "This message requires an active protocol connection.";
			break;
		case Rp1210ErrorCode.JIncompatibleProtocols:
			result = "J1939 and J1708 protocols cannot be open at same time.";
			break;
		case Rp1210ErrorCode.FeatureUnavailable:
			result = "Requested feature is not available with device context.";
			break;
		case Rp1210ErrorCode.OtherClientConnected:
			result = "One or more other applications are connected to this device.";
			break;
		case Rp1210ErrorCode.NotAllConnected:
			result = "Not all protocol connections could be established.";
			break;
		case Rp1210ErrorCode.ReadVersionIni:
			result = "Could not read the configuration file.";
			break;
		case Rp1210ErrorCode.ReadVersionDll:
			result = "Could not read the DLL version.";
			break;
		case Rp1210ErrorCode.ReadVersionApi:
			result = "Could not get the Version of the API.";
			break;
		case Rp1210ErrorCode.LoadLib:
			result = "Could not load underlying support library or get version information.";
			break;
		case Rp1210ErrorCode.InvalidParameter:
			result = "One or more parameters has an invalid format.";
			break;
		case Rp1210ErrorCode.ClientAlreadyConnected:
			result = "This client is already connected.";
			break;
		case Rp1210ErrorCode.NoErrorMessage:
			result = "There is no error message for the error code specified.";
			break;
		case Rp1210ErrorCode.InvalidApiFunction:
			result = "An invalid API function was requested.";
			break;
		case Rp1210ErrorCode.HardwareStatusError:
			result = "Request hardware status was in error.";
			break;
		case Rp1210ErrorCode.NoHardwareStatus:
			result = "There is not hardware status for this device.";
			break;
		case Rp1210ErrorCode.HardwareNotResponding:
			result = "Cannot receive a response from this device. Device or server offline?";
			break;
		case Rp1210ErrorCode.CommandNotSupported:
			result = "Command Number not supported by this device.";
			break;
		case Rp1210ErrorCode.InvalidInfoSize:
			result = "Client Information Size Is Invalid.";
			break;
		case Rp1210ErrorCode.OsResourceError:
			result = "Operating System Error Trying To Obtain a Resource.";
			break;
		case Rp1210ErrorCode.ServerTimeout:
			result = "Server did not respond to a request.";
			break;
		case Rp1210ErrorCode.ConnectionInProgress:
			result = "An attempt to connect to a protocol is already in progress and has not completed.";
			break;
		case Rp1210ErrorCode.ServerNotResponding:
			result = "No response from server.";
			break;
		// Reached for any value without a case above, such as an integer with no named member. The
		// caller gets an empty string rather than an exception, so callers needing text for such
		// codes have to obtain it elsewhere.
		default:
			result = "";
			break;
		}
		return result;
	}
}
