using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common.Aftermarket
{
	/// <summary>
	/// The calibration calculation
	/// </summary>
	public class CalibrationCalculation : ICalibrationCalculation
	{
		/// <summary>
		/// Gets the calibration value.
		/// </summary>
		/// <param name="aInterface">The interface.</param>
		/// <param name="sensorInput">The sensor input.</param>
		/// <returns></returns>
		public double GetCalibrationValue(IInterface aInterface, ISensorInput sensorInput)
		{
			return sensorInput.CalibrationValue;
		}
	}
}
