/*
 * Exception type for a missing native module handle, with a guard that rejects a zero pointer.
 */
namespace Velbebex.VehicleCommunications.FunctionLibraries;

[Serializable]
public class ModuleNotFoundException : Exception
{
	public ModuleNotFoundException() { }
	
	public ModuleNotFoundException(string message) : base(message) { }
	
	public ModuleNotFoundException(string message, Exception innerException) 
		: base(message, innerException) { }

	/// <summary>
	/// Only a zero handle is rejected. IntPtr.Zero formats as 0, so the message reads "Module
	/// pointer cannot be 0".
	/// </summary>
	public static void ThrowIfNullPointer(nint module)
	{
		if (module == IntPtr.Zero)
		{
			throw new ModuleNotFoundException($"Module pointer cannot be {IntPtr.Zero}");
		}
	}
}
