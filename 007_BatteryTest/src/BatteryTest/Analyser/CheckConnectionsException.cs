using System;

namespace BatteryTest.Analyser
{
	/// <summary>
	/// Exception that is thrown when the battery test detects that the battery is not connected,
	/// the battery is connected backwards, or that the clamp is clamped backwards. Just like
	/// CancelledProcessException it should never be shown to the user, so it is derived from
	/// UserStopException.
	/// </summary>
	public class CheckConnectionsException : MelnoZa.Common.UserStopException
	{
	}
}
