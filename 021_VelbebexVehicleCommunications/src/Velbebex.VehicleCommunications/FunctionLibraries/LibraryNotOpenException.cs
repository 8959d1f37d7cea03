/*
 * Exception type for using a library before it is open, plus a guard that takes the caller's open
 * flag.
 */
namespace Velbebex.VehicleCommunications.FunctionLibraries;

public class LibraryNotOpenException : Exception
{
	public LibraryNotOpenException() { }
	
	public LibraryNotOpenException(string message) : base(message) { }
	
	public LibraryNotOpenException(string message, Exception inner) : base(message, inner) { }

	/// <summary>
	/// The caller supplies the state; only false throws, always with the same fixed message.
	/// </summary>
	public static void ThrowIfNotOpen(bool isOpen)
	{
		if (!isOpen)
		{
			throw new LibraryNotOpenException("A library is not open!");
		}
	}
}
