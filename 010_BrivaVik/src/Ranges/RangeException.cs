/*
 * Exception types for range operations. NoIntersectionException is what Range.Intersection and a
 * strict Range.Union throw when the two ranges do not overlap, with a default message when none is
 * given.
 */
namespace BrivaVik.Ranges
{
	public class RangeException : System.Exception
	{
		public
		RangeException() {}
		public
		RangeException(string message) : base(message) {}
		public
		RangeException(string message, System.Exception innerException)
			: base(message, innerException) {}
	}

	public class NoIntersectionException : RangeException
	{
		public
		NoIntersectionException() : base("No intersection.") {}
		public
		NoIntersectionException(string message) : base(message) {}
		public
		NoIntersectionException(string message, System.Exception innerException)
			: base(message, innerException) {}
	}
}
