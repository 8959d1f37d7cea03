using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using Velbebex.Automotive;
using Velbebex.Devices;
using Velbebex.Numerics;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration
{
    /// <summary>
    /// A NvhBoxConfiguration object is the root of the NVH box configuration.
    /// A NVH box configuration consists of the following:
    /// 1. the corresponding layout of the breakout box
    /// 2. which VR sensor the user is using
    /// 3. what range each voltage is expected to fall within
    /// 
    /// In the case of NVH box configuration, there are 3 main factors:
    /// 1. NvhBoxUsageMode
    ///    - 1 channel (just a normal oscilloscope)
    ///    - NVHBox2Config
    ///    - NVHBoxTriAxisConfig
    ///    - NvhBoxAccelerometerMicrophoneConfig
    /// 2. VrSensor
    /// 3. VoltageRangeMultiple
    ///    - 1 range
    ///    - individual ranges for channels
    /// </summary>
    public class NvhBoxConfiguration
    {
        /// <summary>
        /// The default scale from volts to g for accelerometers. GetDefaultCalibrationValue falls
        /// back to the same 0.036 when a sensor is not a microphone.
        /// </summary>
        public const double DefaultVoltageToGScale = 0.036;
        /// <summary>
        /// This is three times the default scale: 3 × 0.036 = 0.108.
        /// </summary>
        public const double ThreeAxisAccelerometerVoltageToGScale = 0.108;
        /// <summary>
        /// The default scale from volts to dB. GetDefaultCalibrationValue falls back to the same
        /// 0.1 for microphones.
        /// </summary>
        public const double DefaultVoltageTodBScale = 0.1;

        #region Static

        /// <summary>
        /// Reads NVH box configurations from the specified XML node and returns a collection of configuration
        /// objects.
        /// </summary>
        /// <param name="sensorSetup">The sensor setup used to determine the NVH box mode.</param>
        /// <param name="configurationNode">The XML node containing NVH box configuration data to read.</param>
        /// <param name="standardInterfaces">A list of standard hardware interfaces that can be used to associate configurations with specific
        /// hardware.</param>
        /// <param name="standardSensors">A list of sensors that define the standard sensor configurations available for the NVH box.
        /// Each configuration is loaded against its own copies of these sensors.</param>
        /// <param name="devicesVoltageRanges">An array specifying the supported voltage ranges for the connected devices.</param>
        /// <param name="advancedMode">A value indicating whether advanced configuration options should be enabled during loading.</param>
        /// <param name="originalXmlFileSource">The source of the original XML file, used to determine the version for upward compatibility.</param>
        /// <returns>A list of NvhBoxConfiguration objects representing the configurations defined in the XML node. The list
        /// will be empty if no valid configurations are found.</returns>
        internal static List<NvhBoxConfiguration> CreateConfigurations(
            SensorSetup sensorSetup,
            XmlNode configurationNode,
            List<Interface> standardInterfaces,
            List<SensorInput> standardSensors,
            NumericRange<double>[] devicesVoltageRanges,
            bool advancedMode,
            LoadedXmlFileSource originalXmlFileSource,
            IOemFeatures oemFeatures,
            LegacyVoltageRangeSupportBase legacyVoltageRangeSupport,
            IConverter converter)
        {
            NvhBoxConfiguration nvhBoxConfiguration;
            List<NvhBoxConfiguration> nvhBoxConfigurationList = [];
            // Each matching node becomes one configuration, in document order. With no matches, or
            // a null result, the list comes back empty.
            XmlNodeList? nodeList = configurationNode.SelectNodes(NvhConstants.NvhHardwareConfiguration);

            if (nodeList != null)
            {
                // boxNoIndex is the node's position among the matches. DetermineNvhBoxMode treats
                // position 0 differently for SingleMicrophone.
                for (int boxNoIndex = 0; boxNoIndex < nodeList.Count; boxNoIndex++)
                {
                    XmlNode? linkNode = nodeList[boxNoIndex];

                    if (linkNode != null)
                    {
                        // Every box gets its own deep copies of the standard sensors. Changing the
                        // sensor on one box then leaves the other boxes and the caller's list as
                        // they are.
                        List<SensorInput> sensorInputs = new List<SensorInput>();
                        standardSensors.ForEach(sensor => sensorInputs.Add(sensor.DeepCopy()));

                        // standardInterfaces.ToList() copies the list only. The Interface objects
                        // inside it are still shared between boxes.
                        nvhBoxConfiguration = LoadNvhboxConfigurationFromXml(
                            sensorSetup,
                            boxNoIndex,
                            linkNode,
                            standardInterfaces.ToList(),
                            sensorInputs,
                            devicesVoltageRanges,
                            advancedMode,
                            originalXmlFileSource,
                            oemFeatures,
                            legacyVoltageRangeSupport,
                            converter);

                        nvhBoxConfigurationList.Add(nvhBoxConfiguration);
                    }
                }
            }

            return nvhBoxConfigurationList;
        }
        #endregion

        private readonly ICalibrationCalculation calibrationCalculation;
        private readonly IOemFeatures oemFeatures;
        private readonly IConverter converter;
        private SensorInput sensorInput;
        private Interface interfaceType;

        // Store calibration value
        private double calibrationValue = Double.NaN;

        // Store the calibration value as loaded in from a configuration file.
        private double cachedLoadedFileValue = Double.NaN;

        // Store the default calibration value
        private double cachedCalibratedValue = Double.NaN;

        // Notify to change the scaling values.
        private Action<NvhBoxConfiguration, SensorInput>? notifySensorChanged;

        // Voltage to selected unit scaling.
        private double voltageToCalibratedUnitScale = Double.NaN;

        /// <summary>
        /// The layout of the NVH box node
        /// </summary>
        private NvhBoxMode usageMode;

        private IVoltageRange voltageRange;

        private readonly ScopeChannelIndex? physicalChannelIndex;

        /// <summary>
        /// Constructor for NvhBoxConfiguration.
        /// </summary>
        /// <param name="mode">The node layout</param>
        /// <param name="interface">The interface implmentation</param>
        /// <param name="sensorInput">A VR sensor</param>
        /// <param name="voltageRange">A named range of voltages that are sequential</param>
        /// <param name="physicalChannelIndex">Hardware physical channel index for multi-channel mode</param>
        public NvhBoxConfiguration(
            ICalibrationCalculation calibrationCalculation,
            NvhBoxMode mode,
            Interface @interface,
            SensorInput sensorInput,
            IVoltageRange voltageRange,
            IOemFeatures oemFeatures,
            IConverter converter,
            ScopeChannelIndex? physicalChannelIndex)
        {
            // The fields are assigned directly here, so the resets in the Interface and Sensor
            // setters do not run during construction.
            this.calibrationCalculation = calibrationCalculation;
            NvhBoxMode = mode;
            interfaceType = @interface;
            this.sensorInput = sensorInput;
            VoltageRange = voltageRange;
            this.oemFeatures = oemFeatures;
            this.converter = converter;
            this.physicalChannelIndex = physicalChannelIndex;

            // set calibration and cached values on creation.
            // Cached to speed up future lookups.
            SetDefaultCalibrationValues();
        }

        /// <summary>
        /// The handler list is swapped in with CompareExchange. If another thread changed the
        /// delegate between the read and the exchange, the loop retries with the fresh value, so no
        /// add or remove is lost.
        /// </summary>
        public event Action<NvhBoxConfiguration, SensorInput> NotifySensorChanged
        {
            add
            {
                Action<NvhBoxConfiguration, SensorInput>? init = notifySensorChanged;
                Action<NvhBoxConfiguration, SensorInput>? comparand;

                do
                {
                    comparand = init;
                    init = Interlocked.CompareExchange(ref notifySensorChanged, comparand + value, comparand);
                } while (init != comparand);
            }

            remove
            {
                Action<NvhBoxConfiguration, SensorInput>? init = notifySensorChanged;
                Action<NvhBoxConfiguration, SensorInput>? comparand;

                do
                {
                    comparand = init;
                    init = Interlocked.CompareExchange(ref notifySensorChanged, comparand - value, comparand);
                } while (init != comparand);
            }
        }

        /// <summary>
        /// Interface of this NvhBoxConfiguration
        /// </summary>
        public Interface Interface
        {
            get => interfaceType;

            // Lock out loaded values, such as restoring a dataset whilst the configuration tool is open and then
            // closing the configuration tool.
            set
            {
                // Assigning an equal interface, or null over null, returns early. The loaded and
                // calibrated values are kept in that case.
                if (interfaceType == null && value == null ||
                    interfaceType != null && interfaceType.Equals(value))
                {
                    return;
                }

                // The order matters. The cached calibration is recalculated for the new interface
                // first. Then the file and user values, which belonged to the old interface, are
                // reset to 1.0. After that, CalibrationValue resolves to the new interface default
                // or the sensor-type default.
                interfaceType = value;
                SetDefaultCalibrationValues();
                ClearLoadedFileValue();
                ClearCalibratedValue();
            }
        }

        /// <summary>
        /// Selected VR sensor for this NVH box configuration.
        /// </summary>
        public SensorInput Sensor
        {
            get => sensorInput;

            set
            {
                if (sensorInput.Equals(value))
                {
                    return;
                }

                // Notify and update others.
                sensorInput = value;
                // UpdateInterface goes through the Interface setter, which resets calibration only
                // if the rebuilt interface differs. SetDefaultCalibrationValues is therefore
                // called again so the cache always reflects the new sensor. Listeners are notified
                // last and see the final state.
                UpdateInterface();
                ClearCalibratedValue();
                SetDefaultCalibrationValues();
                ClearLoadedFileValue();
                notifySensorChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// The value used to calibrate, for example moving to 2g's from LSB or mV.
        /// </summary>
        public double CalibrationValue
        {
            // This returns the resolved scale, not the calibrationValue field. That field holds
            // only the user-calibrated input.
            get => voltageToCalibratedUnitScale;
            private set => voltageToCalibratedUnitScale = value;
        }

        public NvhBoxMode NvhBoxMode
        {
            get
            {
                return usageMode;
            }

            set
            {
                usageMode = value;
            }
        }

        public int MaximumNumberOfPhysicalChannelsConsumed
        {
            get
            {
                // An accelerometer-plus-microphone box takes 6 physical channels. Every other mode
                // takes 1.
                if (NvhBoxMode == NvhBoxMode.NVHBoxAccelerometerMicrophoneConfig)
                {
                    return 6; // for an NVH-Box
                }
                else
                {
                    return 1;
                }
            }
        }

        public IVoltageRange VoltageRange
        {
            get
            {
                return voltageRange;
            }

            set
            {
                voltageRange = value;
            }
        }

        public ScopeChannelIndex? PhysicalChannelIndex
        {
            get
            {
                return physicalChannelIndex;
            }
        }

        public override bool Equals(object? obj)
        {
            // Equality looks only at interface, sensor and mode. Voltage range, calibration and
            // physical channel index are ignored.
            if (obj is NvhBoxConfiguration objNvhBoxConfiguration)
            {
                if (Interface.Equals(objNvhBoxConfiguration.Interface) &&
                    Sensor.Equals(objNvhBoxConfiguration.Sensor))
                {
                    return NvhBoxMode == objNvhBoxConfiguration.NvhBoxMode;
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The hash uses the same three members as Equals, so equal configurations hash alike.
            return HashCode.Combine(Interface, Sensor, NvhBoxMode);
        }

        public void UpdateInterface()
        {
            // The interface is rebuilt for the current sensor and mode. Assigning it through the
            // property clears calibration values when the result differs.
            Axes.Interface updated = Axes.Interface.CreateInterface(
                Interface, Sensor, new AxesCreator(NvhBoxMode, converter));

            Interface = updated;
        }

        /// <summary>
        /// Reset the last calibrated value.
        /// </summary>
        public void ClearCalibratedValue()
        {
            // 1 is the "not set" marker, so the resolved value falls back to the file value, the
            // cached default, or the sensor-type default.
            SetCalibratedValue(1);
        }

        /// <summary>
        /// Set the last calibrated value. Suports NaN and 1.0
        /// </summary>
        /// <param name="value">The new new calibrated value.</param>
        public void SetCalibratedValue(double value)
        {
            // The stored user value ranks below a loaded file value. For example, with a file
            // value of 0.05 and a calibrated value of 0.07, CalibrationValue stays 0.05.
            calibrationValue = value;

            double defaultValue = GetDefaultCalibrationValue();
            SetCalibrationValue(defaultValue);
        }

        /// <summary>
        /// Clears the cached loaded file value and updates the current value from the remaining cached values.
        /// </summary>
        public void ClearLoadedFileValue()
        {
            SetLoadedFileValue(1.0);
        }

        /// <summary>
        /// Sets the most recently loaded file value and updates the current value according to a priority order.
        /// </summary>
        /// <remarks>The current value is updated based on the following priority: the loaded file value
        /// first, then the cached calibrated value, then the cached default calibrated value, and finally a default
        /// for the sensor type. Passing NaN or 1.0 as the value parameter clears the cached loaded file value and
        /// triggers the update using cached values.
        /// </remarks>
        /// <param name="value">The new file value to store. The sentinel values Double.NaN and 1.0 are treated as indicators to clear the
        ///  cached loaded value and use cached values instead.
        ///  Use 1 as the value parameter to clear the cached value</param>
        public void SetLoadedFileValue(double value)
        {
            cachedLoadedFileValue = value;

            double defaultValue = GetDefaultCalibrationValue();
            SetCalibrationValue(defaultValue);
        }

        /// <summary>
        /// Sets the content calibration value
        /// </summary>
        public void SetDefaultCalibrationValues()
        {
            // If the calculation returns NaN or 1.0 for this interface and sensor, the sensor-type
            // default (0.1 or 0.036) is used instead.
            cachedCalibratedValue = calibrationCalculation.GetCalibrationValue(Interface, Sensor);

            double defaultValue = GetDefaultCalibrationValue();
            SetCalibrationValue(defaultValue);
        }

        /// <summary>
        /// Returns a voltage ranges source for the current interface with consideration to the current sensor
        /// scaling
        /// </summary>
        /// <param name="devicesVoltageRanges">The current list of voltage ranges that are available based on device warmup for example 200mV, 500mV.</param>
        /// <param name="advancedMode">Is the software currently in advanced or basic mode</param>
        /// <returns></returns>
        public VoltageRangesSource GetVoltageRangesSource(
            NumericRange<double>[] devicesVoltageRanges,
            bool advancedMode)
        {
            // The ranges are scaled by the resolved CalibrationValue, so they follow whichever
            // calibration source currently wins.
            return new VoltageRangesSource(devicesVoltageRanges, advancedMode, Sensor, CalibrationValue, oemFeatures);
        }

        public override string ToString()
        {
            return Interface.ToString() + Sensor.ToString();
        }

        public void SaveAsXml(XmlWriter writer)
        {
            writer.WriteStartElement("NvhBoxConfiguration");

            // The resolved value is written out. On reload it comes back as a loaded file value or
            // as a calibrated value, depending on the file source.
            QuavoRix.XmlDocumentTools.WriteElement(writer, "CalibrationValue", CalibrationValue);

            // The element is omitted when there is no channel. On read, a missing element defaults
            // to -1, which maps back to null.
            if (PhysicalChannelIndex != null)
            {
                QuavoRix.XmlDocumentTools.WriteElement(writer, "PhysicalChannelIndex", PhysicalChannelIndex.Value);
            }

            voltageRange.SaveAsXml(writer);
            Sensor.SaveAsXml(writer);
            Interface.SaveAsXml(writer);

            writer.WriteEndElement();
        }

        internal bool IsAxesCompatible()
        {
            // Accelerometers including Pos Tach Channel.
            if ((Interface.Name.Contains(Interface.NVHBoxTri_Axis_Accelerometer_Pos_Tach_Channel)) &&
                (Sensor.SensorType() == SensorNumbers.Microphone))
            {
                return false;
            }

            // Microphone including Pos Tach Channel.
            if (Interface.Name.Contains(Interface.NVHBoxMicrophone_Pos_Tach_Channel) &&
                (Sensor.SensorType() != SensorNumbers.Microphone))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create an instance of NvhBoxConfiguration from a xml node.
        /// </summary>
        /// <param name="sensorSetup">the sensor setup used to determine the NVH box mode</param>
        /// <param name="boxNoIndex">the index of the box/port connection into the hardware</param>
        /// <param name="node">the xml node of the configuration</param>
        /// <param name="standardInterfaces"> a list of standard interfaces</param>
        /// <param name="standardSensors">a list of standard sensors</param>
        /// <param name="advancedMode">
        /// Are we in advanced mode, that we can use more than one range, effectively, or we have
        /// to stick to the safe standard
        /// </param>
        /// <param name="originalXmlFileSource">the version number that this was originally stored in.</param>
        /// <returns></returns>
        private static NvhBoxConfiguration LoadNvhboxConfigurationFromXml(
            SensorSetup sensorSetup,
            int boxNoIndex,
            XmlNode node,
            List<Interface> standardInterfaces,
            List<SensorInput> standardSensors,
            NumericRange<double>[] devicesVoltageRanges,
            bool advancedMode,
            LoadedXmlFileSource originalXmlFileSource,
            IOemFeatures oemFeatures,
            LegacyVoltageRangeSupportBase legacyVoltageRangeSupport,
            IConverter converter)
        {
            // A missing element reads as 1.0, the "not set" marker, so the defaults from the
            // constructor are kept.
            double originalCalibrationValue = XmlDocumentTools.ReadElement(node, NvhConstants.CalibrationValue, 1.0);

            int? physicalChannelIndexInt = XmlDocumentTools.ReadElement<int>(node, NvhConstants.PhysicalChannelIndex, -1);
            // Any negative index, including the -1 default, means no physical channel.
            ScopeChannelIndex? physicalChannelIndex = (physicalChannelIndexInt >= 0)
                ? (ScopeChannelIndex?)physicalChannelIndexInt
                : (ScopeChannelIndex?)null;

            // Process node
            SensorInput sensor = SensorInput.LoadFromXml(node, standardSensors);
            Interface standardInterfaceType = Interface.LoadFromXml(node, standardInterfaces);

            // Load the voltage ranges allowed for *this particular VR sensor*.
            VoltageRangesSource voltageRangesSource = new VoltageRangesSource(
                devicesVoltageRanges, advancedMode, sensor, originalCalibrationValue, oemFeatures);
            IVoltageRange[] standardVoltageRanges = voltageRangesSource.GetVoltageRanges();
            IVoltageRange voltageRange;

            // In legacy mode the range is chosen by index from the available ranges, and any range
            // stored in the node is not read.
            if (legacyVoltageRangeSupport.IsLegacyModeEnabled())
            {
                voltageRange = NoiseVibrationHarshness.Settings.VoltageRange.GetVoltageRangeWithMatchingIndex(
                    standardVoltageRanges, legacyVoltageRangeSupport.GetLegacyIndex());
            }
            else
            {
                voltageRange = NoiseVibrationHarshness.Settings.VoltageRange.LoadFromXml(node, standardVoltageRanges);
            }

            // The mode is derived from the setup, box position, interface and sensor. It is not
            // read from the XML.
            NvhBoxMode nvhBoxMode = 
                DetermineNvhBoxMode(boxNoIndex, sensorSetup, standardInterfaceType, sensor);
            NvhBoxConfiguration nvhBoxConfiguration = new NvhBoxConfiguration(
                oemFeatures.CalibrationCalculation,
                nvhBoxMode,
                standardInterfaceType,
                sensor,
                voltageRange,
                oemFeatures,
                converter,
                physicalChannelIndex);

            // Value after conditions only used in not loading from a Dataset.
            if (!Double.IsNaN(originalCalibrationValue) && originalCalibrationValue != 1.0)
            {
                if (originalXmlFileSource == LoadedXmlFileSource.File)
                {
                    nvhBoxConfiguration.SetLoadedFileValue(originalCalibrationValue);
                }
                else
                {
                    nvhBoxConfiguration.SetCalibratedValue(originalCalibrationValue);
                }
            }

            return nvhBoxConfiguration;
        }

        /// <summary>
        /// Calculates the NVH box mode based on the specified parameters and sensor configuration.
        /// </summary>
        /// <param name="boxNoIndex">The index of the NVH box for which to determine the mode. Must be zero to evaluate certain
        /// conditions.</param>
        /// <param name="sensorSetup">The sensor setup used to evaluate microphone and accelerometer availability.</param>
        /// <param name="standardInterfaceType">The standard interface type against which sensor channels are compared for availability.</param>
        /// <param name="sensorInput">The sensor input associated with the NVH box, used for further availability checks.</param>
        /// <returns>The NVH box mode that corresponds to the evaluated sensor and interface availability conditions.</returns>
        private static NvhBoxMode DetermineNvhBoxMode(
            int boxNoIndex, 
            SensorSetup sensorSetup, 
            Interface standardInterfaceType, 
            SensorInput sensorInput)
        {
            // test for things that rule out NVH BOX 2 config...
            if (SensorInterface.IsThreeAxisAvailable(standardInterfaceType, sensorInput) &&
                ((sensorSetup == SensorSetup.AccelerometerMicrophone) ||
                 ((sensorSetup == SensorSetup.SingleMicrophone) && (boxNoIndex == 0))))
            {
                return NvhBoxMode.NVHBoxAccelerometerMicrophoneConfig;
            }

            bool isTriaxialAvailable = SensorInterface.IsTriaxialAvailable(
                standardInterfaceType, sensorInput);

            if (isTriaxialAvailable)
            {
                // Tri-axis mode needs both a triaxial interface and one of these three setups.
                // Otherwise the BNC+ check and then NVHbox2Config apply.
                if ((sensorSetup == SensorSetup.TriAxisAccelerometer) ||
                    (sensorSetup == SensorSetup.TriAxisAccelerometerAndTacho) ||
                    (sensorSetup == SensorSetup.Formula))
                {
                    return NvhBoxMode.NVHBoxTriAxisConfig;
                }
            }

            if (SensorInterface.IsBncPlusMicrophoneAvailable(standardInterfaceType, sensorInput))
            {
                return NvhBoxMode.OneOscilloscopeChannel;
            }

            return NvhBoxMode.NVHbox2Config;
        }

        /// <summary>
        /// Retrieves the calibration value that matches the most recently applicable user-specified or stored
        /// setting.
        /// </summary>
        /// <remarks>The method prioritizes values in the following order: (1) if a value has been loaded
        /// from a file, (2) if a value has been calibrated, (3) a cached default, and (4) the sensor type. If none of
        /// these values are available, a predefined default is returned based on the sensor type.</remarks>
        /// <returns>A double representing the applicable calibration value, or a default value if no user-specified or stored
        /// value is available.</returns>
        private double GetDefaultCalibrationValue()
        {
            double result;

            // A true scale of exactly 1.0 cannot be held in these fields, because it reads as "not
            // set". The priority is loaded file value, then user value, then cached default, then
            // sensor type.
            if (!double.IsNaN(cachedLoadedFileValue) && cachedLoadedFileValue != 1.0)
            {
                result = cachedLoadedFileValue;
            }
            else if (!double.IsNaN(calibrationValue) && calibrationValue != 1.0)
            {
                result = calibrationValue;
            }
            else if (!double.IsNaN(cachedCalibratedValue) && cachedCalibratedValue != 1.0)
            {
                result = cachedCalibratedValue;
            }
            else
            {
                // These literals match DefaultVoltageTodBScale and DefaultVoltageToGScale.
                result = Sensor.IsMicrophone ? 0.1 : 0.036;
            }

            return result;
        }

        /// <summary>
        /// Sets the calibration value to the specified setting.
        /// </summary>
        /// <param name="setting">The value to set as calibration.</param>
        private void SetCalibrationValue(double setting)
        {
            CalibrationValue = setting;
        }
    }
}
