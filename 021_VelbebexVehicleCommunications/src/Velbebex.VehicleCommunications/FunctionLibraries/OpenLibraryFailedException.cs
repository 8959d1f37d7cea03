/*
 * Exception type for a failed library open that can optionally carry the name of the file that was
 * being opened.
 */
namespace Velbebex.VehicleCommunications.FunctionLibraries;

public class OpenLibraryFailedException : Exception
{
	public OpenLibraryFailedException()
	{
	}

	public OpenLibraryFailedException(string message)
		: base(message)
	{
	}

	public OpenLibraryFailedException(string message, string fileName)
		: base(message)
	{
		this.fileName = fileName;
	}

	public OpenLibraryFailedException(string message, Exception inner)
		: base(message, inner)
	{
	}

	public string FileName => fileName;
	
	/// <summary>
	/// Only the (message, fileName) constructor assigns this field. With any other constructor,
	/// FileName returns null despite its non-nullable type.
	/// </summary>
	private readonly string fileName = null!;
}
