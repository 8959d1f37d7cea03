/*
 * Builds the voltage ranges offered for a sensor input and gives each one a display string.
 * VoltageRangesSource starts from the input's location ranges, then adds OEM-specific ranges
 * looked up by the input's name. In advanced mode it then adds five fixed sound ranges for the
 * CableTa144 input, nothing for the BncPlusMicrophone input, or filtered device ranges for any
 * other input. A VoltageRange is identified by its Index, and only that index is saved to XML. On
 * load the index is matched against the supplied list, falling back to the engine compartment
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using Velbebex.Numerics;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness.Settings
{
    public class VoltageRange : MelnoZa.Common.Interfaces.IVoltageRange
    {
        public const string UnlocalizedEngineCompartmentString = "Engine compartment";
        public const string UnlocalizedPassengerCompartmentString = "Passenger compartment";
        public const string UnlocalizedDriveTrainString = "Drive train";
        public const string UnlocalizedBodyString = "Body";
        public const string UnlocalizedChassisString = "Chassis";
        public const string UnlocalizedSuspensionString = "Suspension";
        
        /// <summary>
        /// GetDefaultVoltageRange matches this against Index, so a default exists only when some
        /// range in the list has index 1.
        /// </summary>
        public const int DefaultVoltageRangeIndex = 1;

        private readonly VoltageRangeUnits units;

        /// <summary>
        /// The public constructors store the LocationWithinVehicle as its integer value in Index;
        /// the second one builds Text from the range, input, calibration value and units instead of
        /// taking it.
        /// </summary>
        public VoltageRange(NumericRange<double> voltageRange, string text, LocationWithinVehicle locationWithinVehicle, VoltageRangeUnits units = VoltageRangeUnits.Volts)
            : this(voltageRange, text, (int)locationWithinVehicle, units)
        {

        }

        public VoltageRange(NumericRange<double> voltageRange, SensorInput sensorInput, double calibrationValue, LocationWithinVehicle locationWithinVehicle, VoltageRangeUnits units)
            : this(voltageRange, sensorInput, calibrationValue, (int)locationWithinVehicle, units)
        {

        }

        /// <summary>
        /// Computes Text with GetRangeText first, then chains to the constructor that only stores
        /// values.
        /// </summary>
        private VoltageRange(NumericRange<double> voltageRange, SensorInput sensorInput, double calibrationValue, int index, VoltageRangeUnits units)
            : this(voltageRange, GetRangeText(voltageRange, sensorInput, calibrationValue, units), index, units)
        {

        }

        private VoltageRange(NumericRange<double> voltageRange, string text, int index, VoltageRangeUnits units)
        {
            Range = voltageRange;
            Text = text;
            Index = index;
            this.units = units;
        }

        public VoltageRangeUnits Units => units;

        /// <summary>
        /// Equals and GetHashCode are built from Index, Range and Text, so setting any of these
        /// changes how the instance compares and hashes.
        /// </summary>
        public int Index { get; set; }

        public NumericRange<double> Range { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Reads the saved index, passing EngineCompartment's value as the fallback, and returns
        /// the supplied range with that Index. If no range matches, it returns the engine
        /// compartment entry, or null when that is also absent.
        /// </summary>
        public static IVoltageRange LoadFromXml(System.Xml.XmlNode node, IEnumerable<IVoltageRange> voltageRanges)
        {
            var index = XmlDocumentTools.ReadElement<int>(node, XmlStrings.LocationWithinVehicleElementName, (int)LocationWithinVehicle.EngineCompartment);
            var voltageRangesArray = voltageRanges.ToArray();
            var result = GetVoltageRangeWithMatchingIndex(voltageRangesArray, index);

            // If the result is still null we are looking for some voltage range that doesn't exist (probably because its an old config file).
            // In that case we use the engine location.
            if (null == result)
                result = GetVoltageRange(voltageRangesArray, LocationWithinVehicle.EngineCompartment);

            return result;
        }

        public static IVoltageRange GetVoltageRangeWithMatchingIndex(IEnumerable<IVoltageRange> voltageRanges, int index)
        {
            // The first match wins, so if two ranges share an index the earlier one is returned; a
            // null sequence gives null instead of throwing.
            return voltageRanges?.FirstOrDefault(x => x.Index == index);
        }

        public static IVoltageRange GetVoltageRange(IEnumerable<IVoltageRange> voltageRanges, LocationWithinVehicle locationWithinVehicle)
        {
            return GetVoltageRangeWithMatchingIndex(voltageRanges, (int)locationWithinVehicle);
        }

        public static IVoltageRange GetDefaultVoltageRange(IEnumerable<IVoltageRange> voltageRanges)
        {
            return GetVoltageRangeWithMatchingIndex(voltageRanges, DefaultVoltageRangeIndex);
        }

        /// <summary>
        /// Only Index is written, because Range and Text are recovered on load by matching this
        /// index against the current list.
        /// </summary>
        public void SaveAsXml(System.Xml.XmlWriter xmlWriter)
        {
            XmlDocumentTools.WriteElement(xmlWriter, XmlStrings.LocationWithinVehicleElementName, Index);
        }

        public override bool Equals(object obj)
        {
            // Units is not compared, so two ranges that differ only in their units count as equal.
            if (obj is VoltageRange x)
                return x.Range.Equals(Range) && x.Index == Index && x.Text == Text;

            return false;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Index, Range, Text);
        }

        /// <summary>
        /// Rounds to the nearest multiple of five, with halves rounded away from zero: 62.5/5 =
        /// 12.5 becomes 13, giving 65, and 61/5 = 12.2 becomes 12, giving 60.
        /// </summary>
        private static int ConvertAndRoundToNearestFive(double d)
        {
            return (int)(5 * Math.Round(d / 5.0, MidpointRounding.AwayFromZero));
        }

        private static string GetRangeText(NumericRange<double> voltageRange, SensorInput sensorInput, double calibrationValue, VoltageRangeUnits units)
        {
            if (sensorInput.IsMicrophone)
            {
                // For Sound units the lower figure is the range start in pascals. For volts it is
                // half the range length, not the start: a range from 0 to 20 gives 10 as the lower
                // figure and 20 as the upper.
                var lowerVoltage = units == VoltageRangeUnits.Sound ? voltageRange.Start : voltageRange.Length / 2.0;
                var upperVoltage = voltageRange.End;
                int lower;
                int upper;
                if (units == VoltageRangeUnits.Sound)
                {
                    upper = ConvertAndRoundToNearestFive(Velbebex.Automotive.DSP.SoundPressureConverter.ConvertPascalsToDecibels((float)upperVoltage));
                    lower = ConvertAndRoundToNearestFive(Velbebex.Automotive.DSP.SoundPressureConverter.ConvertPascalsToDecibels((float)lowerVoltage));
                }
                else
                {
                    upper = ConvertAndRoundToNearestFive(Velbebex.Automotive.DSP.SoundPressureConverter.ConvertTa144VoltsToDecibels((float)upperVoltage));
                    lower = ConvertAndRoundToNearestFive(Velbebex.Automotive.DSP.SoundPressureConverter.ConvertTa144VoltsToDecibels((float)lowerVoltage));
                }
                return $"{lower} dB(A) - {upper} dB(A)";
            }
            else
            {
                // Non-microphone inputs show only an upper bound in g, converted from the range
                // end with the calibration value; the double is formatted unrounded.
                var max = Velbebex.Automotive.DSP.AccelerationUnitConverter.ConvertVoltageToGForce(voltageRange.End, calibrationValue);
                return $"< {max} g";
            }
        }
    }


    public class VoltageRangesSource
    {
        private readonly NumericRange<double>[] deviceVoltageRanges;
        private readonly bool advancedModeEnabled;
        private readonly SensorInput sensorInput;
        private readonly double calibrationValue;
        private readonly IOemFeatures oemFeatures;

        /// <summary>
        /// The constructor only stores its arguments; GetVoltageRanges builds a new array on each
        /// call.
        /// </summary>
        public VoltageRangesSource(NumericRange<double>[] deviceVoltageRanges, bool advancedModeEnabled, SensorInput sensorInput, double calibrationValue, IOemFeatures oemFeatures)
        {
            this.deviceVoltageRanges = deviceVoltageRanges;
            this.advancedModeEnabled = advancedModeEnabled;
            this.sensorInput = sensorInput;
            this.calibrationValue = calibrationValue;
            this.oemFeatures = oemFeatures;
        }

        public IVoltageRange[] GetVoltageRanges()
        {
            // The argument is true whenever oemFeatures is not an OemFeatures instance.
            var result = new List<IVoltageRange>(sensorInput.GetLocationVoltageRanges(oemFeatures is not OemFeatures));

            // OEM ranges come after the location ranges and before any advanced-mode ranges, which
            // sets the order of the returned array.
            var additionalVoltageRanges = GetOemSpecificVoltageRanges(sensorInput.Name);
            result.AddRange(additionalVoltageRanges);

            if (advancedModeEnabled)
            {
                // Both sides are cast to int, so the sensor number and the SensorNumbers value are
                // compared by their numbers.
                if (sensorInput != null && (int)sensorInput.Number == (int)SensorNumbers.CableTa144)
                {
                    AddRearTurboVoltageRanges(result);
                }
                else if (sensorInput != null && (int)sensorInput.Number == (int)SensorNumbers.BncPlusMicrophone)
                {
                    //no extra voltage ranges in advanced mode for Rear Turbo Air
                }
                else //default is to add all voltage ranges that are available
                {
                    AddVoltageRanges(result);
                }
            }

            return result.ToArray();
        }

        private void AddVoltageRanges(List<IVoltageRange> result)
        {
            LocationWithinVehicle locationWithinVehicle = LocationWithinVehicle.EngineCompartment;

            // Keeps device ranges whose end lies from 12.5 to 45 inclusive and numbers them in
            // order from EngineCompartment. For example, ends of 10, 20, 40 and 50 keep only 20
            // and 40, numbered EngineCompartment and the next value. The post-increment inside
            // Select runs once per kept item because ToArray enumerates the query a single time.
            result.AddRange(deviceVoltageRanges
               .Where(voltageRange => voltageRange.End >= 12.5 && voltageRange.End <= 45)
               .Select(voltageRange => new VoltageRange(voltageRange, sensorInput, calibrationValue, locationWithinVehicle++, VoltageRangeUnits.Volts))
               .ToArray());
        }

        private void AddRearTurboVoltageRanges(List<IVoltageRange> result)
        {
            LocationWithinVehicle locationWithinVehicle = LocationWithinVehicle.EngineCompartment;

            // Five fixed ranges in pascals, since Sound units convert Start and End directly. The
            // first takes EngineCompartment, and each later one pre-increments, so they get five
            // consecutive indices.
            result.Add(new VoltageRange(new NumericRange<double>(4.5, 40.0), sensorInput, calibrationValue, locationWithinVehicle, VoltageRangeUnits.Sound));
            result.Add(new VoltageRange(new NumericRange<double>(0.25, 2.0), sensorInput, calibrationValue, ++locationWithinVehicle, VoltageRangeUnits.Sound));
            result.Add(new VoltageRange(new NumericRange<double>(10.0, 20.0), sensorInput, calibrationValue, ++locationWithinVehicle, VoltageRangeUnits.Sound));
            result.Add(new VoltageRange(new NumericRange<double>(0.2, 1.8), sensorInput, calibrationValue, ++locationWithinVehicle, VoltageRangeUnits.Sound));
            result.Add(new VoltageRange(new NumericRange<double>(3.6, 18), sensorInput, calibrationValue, ++locationWithinVehicle, VoltageRangeUnits.Sound));
        }

        private IEnumerable<IVoltageRange> GetOemSpecificVoltageRanges(string sensorInputName)
        {
            // The lookup is keyed by the sensor input's name, and ToArray copies its result into
            // an array.
            return oemFeatures.AdditionalLocationsLookup.GetVoltageRanges(sensorInputName).ToArray();
        }
    }
}
