/*
 * Describes one analog input of the NVH box by name, output count and which of its X, Y and Z axes
 * are enabled, and moves that axis choice to and from XML. A list of template interfaces is the
 * source: LoadFromXml and CreateInterface pick the one whose name starts with a given prefix, copy
 * it through the private copy constructor, then fill the axes from saved XML or from an
 * AxesCreator. Each accepted change to the axes asks ChannelsOnScreenKey for an update. A reset to
 * null makes the next read rebuild defaults from HardwareOutputCount.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes
{
    /// <summary>
    /// Interface carries frontend information of one available analog input interface, its details and axes this interface holds.
    /// </summary>
    public class Interface : IDeepCopyable<Interface>, IEquatable<Interface>, IInterface
    {
        /// <summary>Part of the name of the box input that takes an accelerometer and passes a tacho channel through (no microphone on it).</summary>
        public const string NVHBoxTri_Axis_Accelerometer_Pos_Tach_Channel = "Accelerometer with Tach Channel";

        /// <summary>Part of the name of the box input that takes a microphone and passes a tacho channel through (microphones only).</summary>
        public const string NVHBoxMicrophone_Pos_Tach_Channel = "Microphone with Tach Channel";

        /// <summary>
        /// Empty means no display name was set, so DisplayName falls back to Name.
        /// </summary>
        private string _displayName = string.Empty;
        public Interface()
        {
        }
        /// <summary>
        /// The attribute lets this constructor satisfy the required Name, which it copies from the
        /// source.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
        private Interface(Interface copySource) : this()
        {
            Name = copySource.Name;
            HardwareOutputCount = copySource.HardwareOutputCount;
            _displayName = copySource._displayName;
            // Copies the current axis states, including null after a reset, so the copy rebuilds
            // the same defaults on its first read.
            _xyzAxesCheckedStates = copySource._xyzAxesCheckedStates;
        }

        public required string Name { get; set; } = null!;
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(_displayName))
                    return _displayName;

                return Name;
            }
            set => _displayName = value;
        }
        public int HardwareOutputCount { get; set; }
        [XmlIgnore]
        public ImmutableArray<bool> XyzAxesEnabledStates
        {
            get
            {
                // Null only after ResetXyzAxesEnabledStatesToDefaults, since the field starts as
                // three disabled axes.
                if (_xyzAxesCheckedStates is null)
                {
                    // True unless HardwareOutputCount is exactly 1: one output gives [false, true,
                    // false], while 2, or also 0, gives all three enabled; Y is on in every case.
                    var isSingleOuputChanneled = HardwareOutputCount != 1;
                    _xyzAxesCheckedStates = [isSingleOuputChanneled, true, isSingleOuputChanneled];
                }
                return _xyzAxesCheckedStates.Value;
            }
            set
            {
                // Value must be set and should always be of a differnet value in order to be set.
                if (_xyzAxesCheckedStates is null || !_xyzAxesCheckedStates.Value.SequenceEqual(value))
                {
                    // A null field is always replaced, while writing a sequence equal to the
                    // current one skips both the store and the update request.
                    _xyzAxesCheckedStates = value;
                    ChannelsOnScreenKey.RequestUpdate();
                }
            }
        }
        /// <summary>
        /// Gets calculated amount of enabled axes in order X, Y and Z for the NVH box.
        /// </summary>
        [XmlIgnore]
        public int EnabledXyzAxesCount => XyzAxesEnabledStates.Count(axisEnabled => axisEnabled);
        
        /// <summary>
        /// Reads the saved name from the Interface child of node and returns a copy of the matching
        /// template with axes from the saved XML. It throws XmlException when no name was saved,
        /// and Single throws when no template or more than one matches the prefix.
        /// </summary>
        public static Interface LoadFromXml(XmlNode node, List<Interface> interfaces)
        {
            var setup = node.SelectSingleNode("Interface");

            var interfaceName = XmlDocumentTools.ReadElement<string>(setup, "InterfaceName") ?? string.Empty;
            if (string.IsNullOrEmpty(interfaceName))
                throw new XmlException("There is no saved interface name.");

            // Ordinal prefix match, so a saved name that is the start of two template names fails
            // instead of picking one.
            var enabledInterface = new Interface(interfaces.Single(i => i.Name.StartsWith(interfaceName, StringComparison.Ordinal)));
            // Loading runs on the copy, so the template in interfaces keeps its own axis states.
            enabledInterface.LoadAxesFromXml(setup);
            return enabledInterface;
        }
        public static Interface CreateInterface(List<Interface> interfaces, string interfaceNameToFind, SensorInput sensorInput, AxesCreator axesCreator)
        {
            var @interface = interfaces.Single(i => i.Name.StartsWith(interfaceNameToFind, StringComparison.Ordinal));
            return CreateInterface(@interface, sensorInput, axesCreator);
        }
        public static Interface CreateInterface(Interface @interface, SensorInput sensorInput, AxesCreator axesCreator)
        {
            // The object initializer runs after the copy constructor, so the setter compares the
            // AxesCreator result with the states copied from the template and requests an update
            // only if they differ.
            return new Interface(@interface)
            {
                XyzAxesEnabledStates = axesCreator.CreateAxes(@interface, sensorInput)
            };
        }
        /// <summary>
        /// The next read of XyzAxesEnabledStates then rebuilds defaults from HardwareOutputCount.
        /// </summary>
        public void ResetXyzAxesEnabledStatesToDefaults() => _xyzAxesCheckedStates = null;

        public override int GetHashCode() => HashCode.Combine(Name, HardwareOutputCount, XyzAxesEnabledStates, EnabledXyzAxesCount);
        /// <summary>
        /// DisplayName takes no part in equality; reading XyzAxesEnabledStates here can also fill
        /// in defaults when the field is null.
        /// </summary>
        public override bool Equals(object? obj) => obj is Interface @interface
            && @interface.Name == Name
            && @interface.HardwareOutputCount == HardwareOutputCount
            && @interface.EnabledXyzAxesCount == EnabledXyzAxesCount
            && @interface.XyzAxesEnabledStates.SequenceEqual(XyzAxesEnabledStates);
        public bool Equals(Interface? obj) => Equals((object?)obj);
        public Interface DeepCopy() => new(this);
        public override string ToString() => Name;
        /// <summary>
        /// Writes the interface name and its axes enabled states as XML.
        /// </summary>
        public void SaveAsXml(XmlWriter writer)
        {
            writer.WriteStartElement("Interface");
            XmlDocumentTools.WriteElement(writer, "InterfaceName", Name);

            SaveAxesEnabledStatesAsXml(writer);

            writer.WriteEndElement();
        }
        private static void WriteAxisEnabledStateAsXml(XmlWriter writer, Axis axis, bool value)
        {
            XmlDocumentTools.WriteElement(writer, axis.ToString(), value);
        }
        private static bool ReadAxisEnabledStateFromXml(XmlNode node, Axis axis)
        {
            // A missing axis element reads as enabled.
            return XmlDocumentTools.ReadElement(node, axis.ToString(), defaultValue: true);
        }
        private void SaveAxesEnabledStatesAsXml(XmlWriter writer)
        {
            for (int i = 0; i < XyzAxesEnabledStates.Length; i++)
            {
                var axisEnabled = XyzAxesEnabledStates[i];
                // Indexes 0, 1 and 2 are cast to Axis and its name becomes the element name, the
                // same names ReadAxisEnabledStateFromXml looks up.
                WriteAxisEnabledStateAsXml(writer, (Axis)i, axisEnabled);
            }
        }
        private void LoadAxesFromXml(XmlNode interfaceRootNode)
        {
            // The array length follows the current states, three as both the field and the getter
            // create them.
            var axes = new bool[XyzAxesEnabledStates.Length];
            for (int i = 0; i < XyzAxesEnabledStates.Length; i++)
            {
                var axisEnabled = ReadAxisEnabledStateFromXml(interfaceRootNode, (Axis)i);
                axes[i] = axisEnabled;
            }

            XyzAxesEnabledStates = axes.AsImmutableArray();
            // A file with all three axes saved as false thus ends up with the HardwareOutputCount
            // defaults rather than no axes.
            if (EnabledXyzAxesCount == 0) // Falls back to the default axes if none are selected
            {
                ResetXyzAxesEnabledStatesToDefaults();
            }
        }
        #region Properties
        /// <summary>
        /// Starts as three disabled axes, not null, so the HardwareOutputCount defaults apply only
        /// after a reset.
        /// </summary>
        private ImmutableArray<bool>? _xyzAxesCheckedStates = [false, false, false];
        #endregion
    }
}
