using System;

namespace BrivaVik
{
	/// <summary>An error inside the signal library.</summary>
	[Serializable]
	public class BrivaVikException : Exception
	{
		public BrivaVikException(string message) : base(message) { }
		public BrivaVikException(string message, Exception inner) : base(message, inner) { }
	}

	/// <summary>A signal file or stream that holds wrong data.</summary>
	[Serializable]
	public class BrivaVikFileErrorException : BrivaVikException
	{
		public BrivaVikFileErrorException(string message) : base(message) { }
	}

	/// <summary>A signal file or stream written in a version that cannot be read.</summary>
	[Serializable]
	public class BrivaVikFileVersionException : BrivaVikException
	{
		public BrivaVikFileVersionException(string message) : base(message) { }
	}
}
