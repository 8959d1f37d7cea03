/*
 * Exception type for a native procedure address that resolved to zero, with a guard that names the
 * procedure and module handle.
 */
using System.Text;

namespace Velbebex.VehicleCommunications.FunctionLibraries;

[Serializable]
public class ProcedureAddressNotFoundException : Exception
{
	public ProcedureAddressNotFoundException() { }
	
	public ProcedureAddressNotFoundException(string message) : base(message) { }
	
	public ProcedureAddressNotFoundException(string message, Exception innerException) 
		: base(message, innerException) { }

	/// <summary>
	/// Non-zero addresses pass. For a zero address, the message includes the procedure name and the
	/// module handle.
	/// </summary>
	public static void ThrowIfZeroPointer(nint procedureAddress, string procedureName, nint hModule)
	{
		if (procedureAddress == IntPtr.Zero)
		{
			StringBuilder notAccessibleMessage = new StringBuilder();
			notAccessibleMessage.Append("Could not access the ");
			notAccessibleMessage.Append(procedureName);
			notAccessibleMessage.Append(" function. The address of the function with handle: '");
			// The "X" format gives uppercase hex with no 0x prefix, so a handle of 255 appears as
			// 'FF'.
			notAccessibleMessage.Append(hModule.ToString("X"));
			notAccessibleMessage.Append("' is 0");
			throw new ProcedureAddressNotFoundException(notAccessibleMessage.ToString());
		}
	}
}
