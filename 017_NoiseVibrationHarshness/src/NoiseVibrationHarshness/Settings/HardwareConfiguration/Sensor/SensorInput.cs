/*
 * Holds one sensor input's settings: a name, a channel number, the IEPE flag, symmetric engine and
 * cabin voltage limits, the three-axis mode, calibration, frequency response, orientation and
 * notes. LoadFromXml matches a saved element against a list of known sensors and writes the saved
 * orientation and notes onto the matched list instance, which it returns rather than copying.
 * SaveAsXml writes the four elements that loading reads back. Whether the name marks a microphone
 * decides the reported orientation. Equals and GetHashCode both cover the same eleven properties.
 */
using System.Globalization;
using System.Text;
using System.Xml;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using Velbebex.Common;
using Velbebex.Numerics;
using Velbebex.VehicleCommunications;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor
{
    public class SensorInput : IDeepCopyable<SensorInput>, ISensorInput
    {
        /// <summary>
        /// Null means no explicit rate was set, so MinSampleRate derives one from the frequency
        /// response.
        /// </summary>
        private int? minSampleRate;

        private string name;

        /// <summary>
        /// Parsed once and filled with the simple microphone name in IsMicrophone to build the
        /// compound form.
        /// </summary>
        private static readonly CompositeFormat microphoneNameFormat
            = CompositeFormat.Parse(Resources.SensorInput_Microphone);

        private SensorNumbers number;

        private bool isIepe;

        private double cabinMax;

        private double engineMax;

        // This a a substitute for bool ThreeAxis and is distinguishable from TriAxial.
        private ThreeAxisType threeAxisType;

        private string notes;

        private double calibrationValue;

        private int sensorFrequencyResponse;

        private SensorOrientation sensorOrientation;

        /// <summary>
        /// Name is required, so callers must set it in an object initializer; the other fields
        /// start at their defaults.
        /// </summary>
        public SensorInput()
        {
            IsIepe = false;
            SensorOrientation = SensorOrientation.Unspecified;
            Notes = string.Empty;
        }

        /// <summary>
        /// SetsRequiredMembers lets DeepCopy call this constructor without an initializer for Name.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
        protected SensorInput(SensorInput copySource)
        {
            Name = copySource.Name;
            // Reading the public getter freezes any derived rate, so the copy keeps it even if its
            // frequency response later changes.
            minSampleRate = copySource.MinSampleRate;
            CabinMax = copySource.CabinMax;
            CalibrationValue = copySource.CalibrationValue;
            SensorFrequencyResponse = copySource.SensorFrequencyResponse;
            ThreeAxisType = copySource.ThreeAxisType;
            // Copied through the getter, so a microphone's copy stores Unspecified whatever the
            // source held internally.
            SensorOrientation = copySource.SensorOrientation;
            Notes = copySource.Notes;
            EngineMax = copySource.EngineMax;
            IsIepe = copySource.IsIepe;
            Number = copySource.Number;
        }

        public required string Name
        {
            get => name;
            set => name = value;
        }

        public SensorNumbers Number
        {
            get => number;
            set => number = value;
        }

        public bool IsIepe
        {
            get => isIepe;
            set => isIepe = value;
        }

        public double CabinMax
        {
            get => cabinMax;
            set => cabinMax = value;
        }

        /// <summary>
        /// Limits are symmetric: a CabinMax of 5 gives a range of -5 to 5.
        /// </summary>
        public double CabinMin => -CabinMax;

        public double EngineMax
        {
            get => engineMax;
            set => engineMax = value;
        }

        public double EngineMin => -EngineMax;

        /// <summary>
        /// ThreeAxis and TriAxial test for different enum values, so at most one of them is true.
        /// </summary>
        public bool ThreeAxis => ThreeAxisType == ThreeAxisType.OneScopeChannelPerAxis;

        public bool TriAxial => ThreeAxisType == ThreeAxisType.SingleMultiplexedScopeChannel;

        public ThreeAxisType ThreeAxisType
        {
            get => threeAxisType;
            set => threeAxisType = value;
        }

        public string Notes
        {
            get => notes;
            set => notes = value;
        }

        public double CalibrationValue
        {
            get => calibrationValue;
            set => calibrationValue = value;
        }

        public int MinSampleRate
        {
            // The fallback is 25 times the frequency response, capped at 20000. A response of 500
            // gives 12500, and 1000 gives 25000, which is capped to 20000. An explicitly set
            // value, even 0, replaces this.
            get => minSampleRate ?? Math.Min(20000, SensorFrequencyResponse * 25);
            set => minSampleRate = value;
        }

        public int SensorFrequencyResponse
        {
            get => sensorFrequencyResponse;
            set => sensorFrequencyResponse = value;
        }

        public SensorOrientation SensorOrientation
        {
            // The stored value is kept but hidden while the name marks a microphone, so renaming a
            // sensor can change what this returns.
            get => IsMicrophone ? SensorOrientation.Unspecified : sensorOrientation;
            set => sensorOrientation = value;
        }

        // NOTE: We have to cover the cases where the sensor names are updated from "Mic"
        // to the human readable form and where users create new microphones using the old naming
        // convention. Fortunately the compound
        // names always contain the simple name and the simple name only appears in exactly one
        // case where they don't match.
        public bool IsMicrophone => Name.Contains(Resources.SensorInput_SimpleMicrophoneName)
                                    || Name == string.Format(CultureInfo.CurrentCulture, microphoneNameFormat,
                                        Resources.SensorInput_SimpleMicrophoneName)
                                    || IsBncPlusMicrophone;
        
        /// <summary>
        /// Compares the result of the SensorType extension with the BNC-plus-microphone number.
        /// </summary>
        public bool IsBncPlusMicrophone => this.SensorType() == SensorNumbers.BncPlusMicrophone;

        public static SensorInput LoadFromXml(XmlNode node, List<SensorInput> sensors)
        {
            // The list must hold at least one sensor, or this throws before reading the node.
            if (sensors.Count <= 0)
            {
                throw new ArgumentException(Resources.SensorInput_ArrayIsEmpty, nameof(sensors));
            }

            // the name as written (older files hold only the sensor type, or a name to match by its start)
            var fullName = XmlDocumentTools.ReadElement<string>(node, "name");
            // An exact name match wins, and the other matching rules are skipped.
            var named = string.IsNullOrEmpty(fullName) ? null : sensors.FirstOrDefault(s => s.Name == fullName);
            // Split() with no arguments splits on whitespace, so a name like "Mic 2" gives two
            // words.
            var nameSpecifics = named is not null ? [] : fullName?.Split() ?? [];
            // Extra whitespace, which might have been present for layout reasons in the XML,
            // yields empty entries in the split.
            // ReSharper disable once SimplifyLinqExpressionUseAll
            var nonEmptyCount = nameSpecifics.Count(a => !string.IsNullOrEmpty(a));

            SensorInput sensor;

            if (named is not null)
            {
                sensor = named;
            }
            else if (nonEmptyCount == 0)
            {
                // several sensors can share a type: the first of the list (the plug-in's own) stands for it
                var sensorType = XmlDocumentTools.ReadElement(node, "sensorType", (int)SensorNumbers.ThreeAxisAccelerometer);
                // The sensorType element falls back to the three-axis accelerometer number. First
                // throws if no sensor in the list has the stored type.
                sensor = sensors.First(type => (int)type.SensorType() == sensorType);
            }
            else if (nonEmptyCount == 1)
            {
                var start = nameSpecifics.First(a => !string.IsNullOrEmpty(a));
                // At most the first 12 characters are compared. A stored "Accelerometers" is cut
                // to "Acceleromete". Single throws unless exactly one sensor name starts with it.
                sensor = sensors.Single(type => type.Name.StartsWith(
                    start.Substring(0, Math.Min(12, start.Length)), StringComparison.Ordinal));
            }
            else
            {
                var words = nameSpecifics.Where(a => !string.IsNullOrEmpty(a)).ToArray();
                // A name whose first word equals the microphone resource must match a list name
                // exactly after it is rejoined with single spaces. Any other multi-word name
                // matches by the prefix of its first word, and Single throws unless exactly one
                // sensor has it.
                sensor = words.First() == Resources.SensorInput_Microphone
                    // ReSharper disable once StringLiteralTypo
                    ? sensors.Single(type => type.Name == string.Join(' ', words))
                    : sensors.Single(type => type.Name.StartsWith(words.First(),
                        StringComparison.Ordinal));
            }

            int orientationValue = XmlDocumentTools.ReadElement(node, "sensorOrientation", (int)SensorOrientation.Unspecified);
            // The stored integer is cast straight to the enum with no range check.
            sensor.SensorOrientation = (SensorOrientation)orientationValue;

            string sensorNotes = XmlDocumentTools.ReadElement<string>(node, "notes") ?? string.Empty;
            // A missing notes element becomes an empty string, which keeps Notes non-null for
            // Equals and hashing.
            sensor.Notes = sensorNotes;
            return sensor;
        }

        /// <summary>
        /// Matches by substring, and Single throws if no name, or more than one name, contains
        /// sensorName.
        /// </summary>
        public static SensorInput CreateSensorInput(List<SensorInput> sensors, string sensorName)
            => sensors.Single(a => a.Name.Contains(sensorName));

        /// <summary>
        /// Hashes the same properties that Equals compares, read through their getters, so a
        /// derived MinSampleRate and the masked microphone orientation count as they are reported.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            hashCode.Add(IsIepe);
            hashCode.Add(Notes);
            hashCode.Add(Name);
            hashCode.Add(ThreeAxisType);
            hashCode.Add(EngineMax);
            hashCode.Add(this.SensorOrientation);
            hashCode.Add(MinSampleRate);
            hashCode.Add(CalibrationValue);
            hashCode.Add(CabinMax);
            hashCode.Add(Number);
            hashCode.Add(SensorFrequencyResponse);
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Yields the engine range first and then the cabin range. Testable ranges get fixed
        /// "Engine"/"Cabin" labels, and the others get localized labels from the application
        /// resources.
        /// </summary>
        public IEnumerable<IVoltageRange> GetLocationVoltageRanges(bool testable)
        {
            var engineRange = new NumericRange<double>(EngineMin, EngineMax);
            var cabinRange = new NumericRange<double>(CabinMin, CabinMax);
            if (testable)
            {
                yield return new VoltageRange(engineRange, "Engine", LocationWithinVehicle.EngineCompartment);
                yield return new VoltageRange(cabinRange, "Cabin", LocationWithinVehicle.PassengerCompartment);
            }
            else
            {
                yield return
                    new VoltageRange(engineRange, AppResources.GetString("General_OverallRange", false, false),
                        LocationWithinVehicle.EngineCompartment);
                yield return
                    new VoltageRange(cabinRange, AppResources.GetString("General_CabinRange", false, false),
                        LocationWithinVehicle.PassengerCompartment);
            }
        }

        /// <summary>
        /// Compares properties through their getters, so two sensors with different stored
        /// orientations are equal when both are microphones.
        /// </summary>
        public override bool Equals(object obj)
            => obj is SensorInput sensorInput && sensorInput.Name == Name
               && object.Equals(sensorInput.CabinMax, CabinMax) && sensorInput.Number == Number
               && sensorInput.IsIepe == IsIepe
               && object.Equals(sensorInput.EngineMax, EngineMax)
               && sensorInput.ThreeAxisType == ThreeAxisType
               && sensorInput.SensorOrientation == this.SensorOrientation
               && sensorInput.Notes == Notes && sensorInput.SensorFrequencyResponse == SensorFrequencyResponse &&
               sensorInput.CalibrationValue == CalibrationValue && sensorInput.MinSampleRate == MinSampleRate;

        /// <summary>
        /// Uses the copy constructor, which copies each property value field by field.
        /// </summary>
        public SensorInput DeepCopy() => new(this);

        public override string ToString() => Name;

        /// <summary>
        /// Also writes the sensor type, which LoadFromXml uses to find a sensor when the saved name
        /// is empty or only whitespace.
        /// </summary>
        public void SaveAsXml(XmlWriter writer)
        {
            XmlDocumentTools.WriteElement(writer, "name", Name);
            XmlDocumentTools.WriteElement(writer, "sensorType", (int)this.SensorType());
            XmlDocumentTools.WriteElement(writer, "notes", Notes);
            XmlDocumentTools.WriteElement(writer, "sensorOrientation", (int)this.SensorOrientation);
        }
    }
}
