namespace BatteryTest.Analyser
{
	/// <summary>
	/// Is thrown when a current signal that is supposed to be valid comes out as only zero.
	/// </summary>
	public class CurrentNullException : MelnoZa.Common.UserException
	{
	}
}
