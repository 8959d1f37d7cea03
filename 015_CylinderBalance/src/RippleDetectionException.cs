/*
 * Marks a failed ripple detection; CreateEvents stores one when ripple amplitude is missing or too
 * low.
 */
using System;

namespace CylinderBalance
{
	public class RippleDetectionException : CylinderBalanceException
	{
		public RippleDetectionException()
		{
		}

		public RippleDetectionException(string message)
			: base(message)
		{
		}

		public RippleDetectionException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

}
