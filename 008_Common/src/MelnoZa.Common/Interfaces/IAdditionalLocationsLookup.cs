/*
 * Looks up the voltage ranges available for a sensor, by its id.
 */
using System.Collections.Generic;

namespace MelnoZa.Common.Interfaces
{
   public interface IAdditionalLocationsLookup
   {
      List<IVoltageRange> GetVoltageRanges (string sensorId);
   }
}
