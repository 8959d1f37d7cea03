/*
 * Exception with no arguments whose message comes from a resource string.
 */
namespace CylinderBalance
{
	public class ExceptionTimeTriggerMismatch : System.Exception
	{
		public ExceptionTimeTriggerMismatch()
			: base(global::CylinderBalance.Properties.Resources.ResourceText62())
		{
		}
	}
}
