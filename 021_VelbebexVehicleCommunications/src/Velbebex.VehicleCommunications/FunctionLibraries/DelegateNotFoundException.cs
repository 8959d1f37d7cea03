/*
 * Exception type for a delegate lookup that yields null, with a static guard that builds the
 * message from the given name.
 */
namespace Velbebex.VehicleCommunications.FunctionLibraries;

[Serializable]
public class DelegateNotFoundException : Exception
{
	public DelegateNotFoundException() { }
	
	public DelegateNotFoundException(string message) : base(message) { }
	
	public DelegateNotFoundException(string message, Exception innerException) 
		: base(message, innerException) 
	{ }

	/// <summary>
	/// Returns without effect for any non-null delegate; for null it throws with the name placed in
	/// double quotes, followed by an exclamation mark.
	/// </summary>
	public static void ThrowIfNull(Delegate? @delegate, string delegateName)
	{
		if (@delegate == null)
		{
			throw new DelegateNotFoundException("Could not find delegate: \"" + delegateName + "\"!");
		}
	}
}
