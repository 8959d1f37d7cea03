/*
 * Attribute that tags a delegate type with a native entry-point name, at most once per delegate.
 */
namespace Velbebex.VehicleCommunications.FunctionLibraries;

[AttributeUsage(AttributeTargets.Delegate, AllowMultiple = false)]
public sealed class ProcedureNameAttribute : Attribute
{
	public ProcedureNameAttribute(string entryPoint)
	{
		// The string is stored unchanged and exposed through EntryPoint, with no validation.
		this.entryPoint = entryPoint;
	}

	public string EntryPoint => entryPoint;
	
	private readonly string entryPoint = null!;
}
