/*
 * Supplies four fixed pressure (Pa) voltage ranges, one per vehicle location, and ignores the
 * sensor id passed in.
 */
using System.Collections.Generic;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using Velbebex.Numerics;

namespace NoiseVibrationHarshness.Oem
{
    public class GmAdditionalLocationsLookup : IAdditionalLocationsLookup
    {
        public List<IVoltageRange> GetVoltageRanges(string sensorId)
        {
            var count = 4;
            var location = new List<IVoltageRange>(count);
            // SetCount sizes the list to four empty slots so AsSpan can fill them by index without
            // Add. The span stays valid only while the list is not resized.
            System.Runtime.InteropServices.CollectionsMarshal.SetCount(location, count);
            var locationAsSpan = System.Runtime.InteropServices.CollectionsMarshal.AsSpan(location);
            // This one range instance is shared by all four entries.
            var range = new NumericRange<double>(20e-6, 0);
            locationAsSpan[0] = new Settings.VoltageRange(range, Properties.Resources.Caption_Drivetrain, LocationWithinVehicle.Drivetrain, Settings.VoltageRangeUnits.Pa);
            locationAsSpan[1] = new Settings.VoltageRange(range, Properties.Resources.Caption_Body, LocationWithinVehicle.Body, Settings.VoltageRangeUnits.Pa);
            locationAsSpan[2] = new Settings.VoltageRange(range, Properties.Resources.Caption_Chassis, LocationWithinVehicle.Chassis, Settings.VoltageRangeUnits.Pa);
            locationAsSpan[3] = new Settings.VoltageRange(range, Properties.Resources.Caption_Suspension, LocationWithinVehicle.Suspension, Settings.VoltageRangeUnits.Pa);

            return location;
        }
    }
}
