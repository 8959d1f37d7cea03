using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using NoiseVibrationHarshness.VehicleDetails;
using static NoiseVibrationHarshness.Vibrations.VibrationType;
using QuavoRix;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Vibrations
{
    public class VibrationController
    {
        #region StaticFields
        private const string Node = "VibrationCalculator";
        private const string IDNode = "ID";

        #endregion

        #region Fields

        #region ReadOnlyFields
        private readonly List<Vibration> _allVibrations;
        private readonly IPowertrain _powertrain;
        #endregion

        #region Fields
        private float _maxRoadSpeedRangeUpperBound;
        private float _rpmRange;
        private bool _noVehicleSelected;
        private bool changedEventEnabled;
        #endregion

        #endregion

        #region Constructors

        public VibrationController(IPowertrain powertrain)
        {
            _maxRoadSpeedRangeUpperBound = 300;
            _rpmRange = 10000;
            _powertrain = powertrain;
            ChangedEventEnabled = true;
            var mathematics = new List<Vibration>();
            for (int i = 1; i < 5; i++)
            {
                mathematics.Add(new WheelVibration(i, this));
                mathematics.Add(new FrontWheelVibration(i, this));
                mathematics.Add(new RearWheelVibration(i, this));
            }

            for (int i = 1; i <= 54; i++)
            {
                mathematics.Add(new EngineOrderVibration(i, this));
            }

            mathematics.Add(new EngineOrderVibration(56, this));
            mathematics.Add(new EngineOrderVibration(55, this));
            mathematics.Add(new EngineOrderVibration(57, this));
            mathematics.Add(new EngineOrderVibration(58, this));
            for (int i = 1; i < 5; i++ )
            {
                mathematics.Add(new PropshaftVibration2(i, this));
            }

            mathematics.Add(new WaterPumpPulleyVibration(this));
            mathematics.Add(new AlternatorPulleyVibration(this));
            mathematics.Add(new PowerSteeringPulleyVibration(this));
            mathematics.Add(new AcPumpPulleyVibration(this));
            for (int i = 0; i < 3; i++)
            {
                mathematics.Add(new CustomPulleyVibration(this, i));
            }
            // Positions are assigned only after sorting, so they follow the sorted order, not the
            // order of the Add calls.
            mathematics.Sort();
            _allVibrations = mathematics.ToList();

            // a vibration's position is its place in the list (custom vibrations are replaced and found by it,
            // and a custom vibration's base is saved by it)
            SelectCustomVibrationsAsEnabled(0);

        }
        #endregion

        #region Non-Static

        #region Events

        public event EventHandler Changed;

        #endregion

        #region Properties

        public bool NoVehicleSelected
        {
            get 
            {
                return _noVehicleSelected;
            }
            set 
            {
                _noVehicleSelected = value; 
            }
        }

        public IPowertrain Powertrain
        {
            get
            {
                return _powertrain;
            }
        }

        public float RpmRange
        {
            get { return _rpmRange; }
            set
            {
                // The range only ever grows and stays below 10000. It is rounded up to whole
                // thousands, so 4200 becomes 5000.
                if (value > _rpmRange)
                {
                    if (value < 10000)
                    {
                        _rpmRange = (float)(1000 * Math.Ceiling(value / 1000));
                    }
                }
            }
        }

        public float RoadSpeedRangeUpperBound
        {
            get
            {
                return _maxRoadSpeedRangeUpperBound;
            }
            set
            {
                // The bound only ever grows. It is capped at 300 and otherwise rounded up to a
                // multiple of 50, so 170 becomes 200.
                if (value > _maxRoadSpeedRangeUpperBound)
                {
                    _maxRoadSpeedRangeUpperBound = value > 300
                ? 300
                : (float)(50 * Math.Ceiling(value / 50));

                }


            }
        }

        public bool FrontAndRearWheelsHaveSameCircumference
        {
            get 
            { 
                // This is false when either tire is missing. Circumferences closer than 0.0001
                // count as equal.
                if (Powertrain.FrontTire != null && Powertrain.RearTire != null)
                {
                    return Math.Abs(Powertrain.FrontTire.Circumference - Powertrain.RearTire.Circumference) < 0.0001;
                }
                return false;
            }
        }

        public bool ChangedEventEnabled
        {
            get { return changedEventEnabled; }
            set { changedEventEnabled = value; }
        }

        public double RelevantWheelCircumferenceForTransmissionDriveType
        {
            get
            {
                // This needs both the drive type and the tire on the driven axle to be set.
                return Powertrain.Transmission.DriveType.RearWheelsAreDriven() ? Powertrain.RearTire.Circumference : Powertrain.FrontTire.Circumference;
            }
        }

        #endregion

        public static VibrationType ExtractVibrationType(int idNodeValue)
        {
            // The low six bits hold the type. Example: 3203 & 0x3f = 3. A value that is not a
            // defined member gives None.
            int type = idNodeValue & 0x3f;
            if(!Enum.IsDefined(typeof(VibrationType), type))
            {
                return None;
            }
            return (VibrationType)type;
        }

        public static float ExtractVibrationOrder(int idNodeValue)
        {
            // Example: 3203 >> 6 = 50, and 50 / 20 = 2.5.
            return (idNodeValue >> 6) / 20.0f;
        }

        public static int GetIdNodeValue(XmlNode idNode)
        {
            // Surrounding whitespace is ignored. Text that is not an integer throws a
            // FormatException.
            return Convert.ToInt32(idNode.InnerText.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only enabled built-in vibrations are written as bare IDs. Custom vibrations are always
        /// written in full afterwards, whether enabled or not. The element names must match Node
        /// and IDNode, or LoadFromXml will not find them.
        /// </summary>
        public static void SaveXml(VibrationController vibrationController, XmlWriter writer)
        {
            writer.WriteStartElement("VibrationCalculator");
            foreach (var vibration in vibrationController.AllVibrations())
            {
                if(vibration is CustomVibration)
                {
                    continue;
                }
                if (vibration.Enabled)
                {
                    int idNodeValue = GetIdValue(vibration);

                    writer.WriteElementString("ID", idNodeValue.ToString(CultureInfo.InvariantCulture));
                }
            }

            IEnumerable<CustomVibration> allCustomVibrationsInOrder = vibrationController.AllVibrations().Where(v => v is CustomVibration).Cast<CustomVibration>();
            
            List<CustomVibration> writtenCustomVibrations = new List<CustomVibration>();

            int maxLoops = allCustomVibrationsInOrder.Count();

            // Each pass writes only the custom vibrations whose custom base has already been
            // written, so a base always comes before the vibrations built on it. The loop ends
            // once every custom vibration has been written.
            while (writtenCustomVibrations.Count < maxLoops)
            {
                foreach (var vibration in allCustomVibrationsInOrder)
                {
                    if (vibration.BaseVibration is CustomVibration && !writtenCustomVibrations.Contains(vibration.BaseVibration))
                    {
                        continue;
                    }
                    if (!writtenCustomVibrations.Contains(vibration))
                    {
                        writtenCustomVibrations.Add(vibration);

                        writer.WriteStartElement("Vibration");
                        int baseVibrationIDnodeAttribute = 0;
                        int baseVibrationIndexPosition = 0;
                        if (vibration.BaseVibration is not null)
                        {
                            baseVibrationIDnodeAttribute = GetIdValue(vibration.BaseVibration);
                            baseVibrationIndexPosition = vibration.BaseVibration.IndexPosition;
                        }

                        // A vibration without a base writes 0 for both the base position and the
                        // base ID.
                        writer.WriteElementString("IndexPosition", baseVibrationIndexPosition.ToString(CultureInfo.InvariantCulture));
                        writer.WriteElementString("BaseVibration", baseVibrationIDnodeAttribute.ToString(CultureInfo.InvariantCulture));
                        writer.WriteElementString("DisplayName", vibration.DisplayName);
                        writer.WriteElementString("ShortName", vibration.Tag);
                        writer.WriteElementString("CorrectionFactor", vibration.CorrectionFactor.ToString(CultureInfo.InvariantCulture));
                        writer.WriteElementString("CustomVibrationPosition", vibration.IndexPosition.ToString(CultureInfo.InvariantCulture));
                        writer.WriteElementString("FixedFrequency", vibration.FixedFrequency.ToString(CultureInfo.InvariantCulture));

                        writer.WriteEndElement();
                    }
                }
            }

            writer.WriteEndElement();
        }

        public void AddCustomVibration(Vibration baseVibration, double modifier, string displayName, string shortName, double fixedFreq, int indexPosition = 0)
        {
            // A position of 0 means "append". The count before the Add is the index the new entry
            // takes.
            _allVibrations.Add(new CustomVibration(this, baseVibration, modifier, displayName, shortName, (indexPosition == 0 ? _allVibrations.Count : indexPosition), fixedFreq) { Enabled = true });
        }

        public void OnChanged()
        {
            // Callers can switch this off to make several changes without raising Changed for each
            // one.
            if (ChangedEventEnabled)
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerable<Vibration> EnabledVibrations()
        {
            return _allVibrations.Where(v => v.Enabled);
        }

        public IReadOnlyList<Vibration> AllVibrations()
        {
            return _allVibrations.AsReadOnly();
        }

        public void RpmRangeReset()
        {
            // These values restore the same starting bounds the constructor sets.
            _rpmRange = 10000;
            _maxRoadSpeedRangeUpperBound = 300;
        }

        /// <summary>
        /// Reads the vibration settings from the XML document.
        /// </summary>
        /// <param name="customSettingsNode">Node which must be the node for the desired vehicle.</param>
        public void LoadFromXml(XmlNode customSettingsNode)
        {
            int indexPosition;
            // Custom vibrations are removed even when the file has no entry for this vehicle. In
            // that case the enabled built-in vibrations stay as they were and Changed is not
            // raised.
            RemoveAllCustomVibrations();
            XmlNode vehicleNode = customSettingsNode.SelectSingleNode(Node);
            if (vehicleNode is null)
            {
                return;
            }
            var vibrationIDNodeList = vehicleNode.SelectNodes(IDNode);
            if (vibrationIDNodeList is null) 
            { 
                return; 
            }
            // Built-in vibrations are disabled only once a saved list exists, so only the IDs in
            // the file end up enabled.
            DisableAllVibrations();
            foreach (XmlNode idNode in vibrationIDNodeList)
            {
                int nodevalue = GetIdNodeValue(idNode);
                // the type takes more than the six bits the ID keeps for it for the pump pulleys and custom
                // pulleys, so the ID is matched as written before the type and order are taken apart
                Vibration written = _allVibrations.FirstOrDefault(v => !v.Enabled && v is not CustomVibration && GetIdValue(v) == nodevalue);
                if (written is not null)
                {
                    written.Enabled = true;
                    continue;
                }

                VibrationType vibrationType = ExtractVibrationType(nodevalue);
                float vibrationOrder = ExtractVibrationOrder(nodevalue);
                // An ID matching no vibration is skipped without notice. Both lookups take only a
                // vibration that is not yet enabled, so a repeated ID enables a second matching
                // vibration instead of the same one twice.
                TryEnableVibration(vibrationType, vibrationOrder);
            }
            // This is the count before custom vibrations are loaded. Only entries added after it
            // are renumbered, which overwrites the positions read from the file with each entry's
            // actual place in the list.
            indexPosition = _allVibrations.Count;
            var customVibrationsNodeList = vehicleNode.SelectNodes("Vibration");
            LoadCustomVibrations(customVibrationsNodeList);
            if (_allVibrations.Count > indexPosition)
            {
                SelectCustomVibrationsAsEnabled(indexPosition);
            }
            OnChanged();
        }

        /// <summary>
        /// Removes the given custom vibrations from the vibration controller.
        /// </summary>
        /// <param name="customVibrations">The custom vibrations to be removed.</param>
        public void RemoveCustomVibrations(List<CustomVibration> customVibrations)
        {
            foreach (var customVibration in customVibrations)
            {
                _allVibrations.Remove(customVibration);
            }
            if (customVibrations.Count != 0)
            {
                // Renumbering starts at the first given vibration's old position. Entries before
                // it keep their positions, and an empty list renumbers nothing.
                SelectCustomVibrationsAsEnabled(customVibrations.First().IndexPosition);
            }
        }

        public void ResetCustomVibrationsToDefault(IEnumerable<CustomVibration> customVibrationsToReset)
        {
            foreach (var customVibration in customVibrationsToReset)
            {
                customVibration.BaseVibration = null;
                customVibration.CorrectionFactor = 0;
                customVibration.FixedFrequency = 10;
                // The entry is written back at its stored position, so that position must match
                // its place in the list. Base null, factor 0 and frequency 10 match what loading
                // uses for a vibration with no stored values.
                _allVibrations[customVibration.IndexPosition] = customVibration;
            }
        }

        #endregion


        #region PrivateMethods
        /// <summary>
        /// Replaces the vibration at the given index position with a new custom vibration built from the specified argument values.
        /// </summary>
        /// <param name="alreadyExistingVibration">The base vibration of the new custom vibration</param>
        /// <param name="correctionFactor">The new changed vibration correction factor used in calculations</param>
        /// <param name="displayName">The new displayname for the vibration</param>
        /// <param name="shortName">The shortname (tag) for the vibration</param>
        /// <param name="indexPosition">The index position of the vibration to be replaced</param>
        /// <param name="fixedFreq">The new fixed frequency of the vibration</param>
        internal void ReplaceCustomVibration(Vibration alreadyExistingVibration, double correctionFactor, string displayName, string shortName, int indexPosition, double fixedFreq)
        {
            // The replacement keeps the Enabled state of the entry it replaces.
            _allVibrations[indexPosition] = new CustomVibration(this, alreadyExistingVibration, correctionFactor, displayName, shortName, indexPosition, fixedFreq) { Enabled = _allVibrations[indexPosition].Enabled };
            // Vibrations built on the replaced entry are pointed at the new object. The match goes
            // through Vibration.Equals, so they are found only if that equality holds between the
            // old entry and the new one.
            foreach (var customVibration in _allVibrations.Where(v => v is CustomVibration && _allVibrations[indexPosition].Equals(((CustomVibration)v).BaseVibration)))
            {
                ((CustomVibration)customVibration).BaseVibration = _allVibrations[indexPosition];
            }
        }

        /// <summary>
        /// Loads custom vibrations from a collection of XmlNodes labeled "Vibration" into the vibration controller.
        /// </summary>
        /// <param name="customVibrationsNodeList">Collection of XmlNodes with the name "Vibration"</param>
        private void LoadCustomVibrations(XmlNodeList customVibrationsNodeList)
        {
            if (customVibrationsNodeList is null)
            {
                return;
            }

            // read as SaveXml writes each one (bases before the vibrations built on them): the base's position
            // ("IndexPosition") and ID ("BaseVibration", both 0 for a fixed frequency), the names, the correction
            // factor, this vibration's own position ("CustomVibrationPosition") and the fixed frequency
            foreach (XmlNode vibration in customVibrationsNodeList)
            {
                int baseId = vibration.ReadElement("BaseVibration", 0);
                int baseIndexPosition = vibration.ReadElement("IndexPosition", 0);
                Vibration baseVibration = null;
                if (baseId != 0)
                {
                    // A custom base is matched by both its position and its ID. It is already in
                    // the list because SaveXml writes bases first. Otherwise the first built-in
                    // vibration with that ID is used.
                    baseVibration = _allVibrations.FirstOrDefault(v => v.IndexPosition == baseIndexPosition && GetIdValue(v) == baseId)
                        ?? _allVibrations.FirstOrDefault(v => v is not CustomVibration && GetIdValue(v) == baseId);
                    if (baseVibration is null)
                    {
                        Tracer.WriteWarning("The base of a custom vibration in customSettings.xml was not found; it is given a fixed frequency.", "", true, false, "XmlReaderLib", "LoadCustomVibration()", 304);
                    }
                }

                string displayName = vibration.ReadElement<string>("DisplayName") ?? string.Empty;
                string shortName = vibration.ReadElement<string>("ShortName") ?? string.Empty;
                AddCustomVibration(baseVibration,
                    vibration.ReadElement("CorrectionFactor", 0.0),
                    displayName,
                    shortName,
                    vibration.ReadElement("FixedFrequency", 10.0),
                    vibration.ReadElement("CustomVibrationPosition", 0));
            }
        }

        /// <summary>The ID a vibration is saved under: its order in twentieths above six bits of its type.</summary>
        private static int GetIdValue(Vibration vibration) => ((int)(vibration.Order * 20.0) << 6) | (int)vibration.Type;

        /// <summary>
        /// Removes all customVibrations from _allVibrations List
        /// </summary>
        private void RemoveAllCustomVibrations()
        {
            _allVibrations.RemoveAll(v => v is CustomVibration);
        }

        /// <summary>
        /// The method sets all the vibrations enabled property to false.
        /// </summary>
        private void DisableAllVibrations()
        {
            foreach (var vibration in _allVibrations)
            {
                vibration.Enabled = false;
            }
        }

        /// <summary>
        /// The method tries to enable a vibration based on the type and the order.
        /// </summary>
        /// <param name="vibrationType">The type of the wanted vibration</param>
        /// <param name="vibrationOrder">The order of the wanted vibration</param>
        /// <returns>True if a vibration was found and enabled; otherwise, false.</returns>
        private bool TryEnableVibration(VibrationType vibrationType, float vibrationOrder)
        {
            foreach (var vibration in _allVibrations)
            {
                if (!vibration.Enabled && vibration.Order == vibrationOrder && vibration.Type == vibrationType)
                {
                    vibration.Enabled = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the indexPosition back to the vibrations in _allVibrations.
        /// This method is used by LoadFromXML after load and by RemoveCustomVibrations after the removal of custom vibrations
        /// </summary>
        /// <param name="indexToStart">The index position where the writing should start</param>
        private void SelectCustomVibrationsAsEnabled(int indexToStart)
        {
            for (int index = indexToStart; index < _allVibrations.Count; index++)
            {
                _allVibrations[index].IndexPosition = index;
            }
        }
        #endregion
    }
}
