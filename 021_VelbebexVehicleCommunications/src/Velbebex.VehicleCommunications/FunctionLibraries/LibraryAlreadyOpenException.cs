/*
 * Exception type for opening a library that is already open; ComVisible(false) keeps the type
 * hidden from COM clients.
 */
using System.Runtime.InteropServices;

namespace Velbebex.VehicleCommunications.FunctionLibraries;

[ComVisible(false)]
public class LibraryAlreadyOpenException : Exception
{
	public LibraryAlreadyOpenException()
	{
	}

	public LibraryAlreadyOpenException(string message)
		: base(message)
	{
	}

	public LibraryAlreadyOpenException(string message, Exception inner)
		: base(message, inner)
	{
	}
}
