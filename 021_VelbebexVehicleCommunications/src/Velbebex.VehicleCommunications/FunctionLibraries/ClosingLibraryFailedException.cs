/*
 * Exception type for a failure while closing a function library, with the three standard exception
 * constructors and no extra state.
 */
namespace Velbebex.VehicleCommunications.FunctionLibraries;

[Serializable]
public class ClosingLibraryFailedException : Exception
{
	public ClosingLibraryFailedException()
	{
	}

	public ClosingLibraryFailedException(string message)
		: base(message)
	{
	}

	public ClosingLibraryFailedException(string message, Exception inner)
		: base(message, inner)
	{
	}
}
