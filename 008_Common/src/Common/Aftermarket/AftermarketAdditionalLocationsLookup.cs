using System.Collections.Generic;
using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common.Aftermarket
{
	/// <summary>
	/// The lookup class for additional sensor locations
	/// </summary>
	public class AftermarketAdditionalLocationsLookup : IAdditionalLocationsLookup
	{
		/// <summary>
		/// Gets the voltage ranges.
		/// </summary>
		/// <param name="sensorId">The sensor identifier.</param>
		/// <returns></returns>
		public List<IVoltageRange> GetVoltageRanges(string sensorId)
		{
			return [];
		}
	}
}
