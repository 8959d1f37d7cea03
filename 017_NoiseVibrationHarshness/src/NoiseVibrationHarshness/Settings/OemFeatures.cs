/*
 * Reads an OEM-specific set of feature switches, defaults and lists from a FeaturesLookup and
 * serves them through IOemFeatures. Most values are read once in the constructor into readonly
 * fields. DefaultTyreCorrection and IsUsingBasicDatabaseUserControl instead query the lookup again
 * on every access. The locations lookup and calibration properties build a fresh object on each
 * access and choose the implementation from Variant.
 */
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.Oem;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Numerics;
using System.Collections.Generic;
using System.Globalization;

namespace NoiseVibrationHarshness.Settings
{
    public class OemFeatures : IOemFeatures
    {
        /// <summary>
        /// Kept after construction because DefaultTyreCorrection and
        /// IsUsingBasicDatabaseUserControl read from it on demand rather than from cached fields.
        /// </summary>
        private FeaturesLookup featuresLookup;
        private readonly OemType variant;
        private readonly bool usePanelPowertrainEditor;
        private readonly bool useAdvancedPowertrainEditor;
        private readonly bool enableEnginePosition;
        private readonly bool frequencyMasksEnabled;
        private readonly bool displayUnknownVibrations;
        private readonly bool allowAdvancedConfiguration;
        private readonly bool allowCustomObdPids;
        private readonly bool enableObdVinCapture;
        private readonly bool enableWwhObdVinCapture;
        private readonly bool enableJ1939VinCapture;
        private readonly bool enableUdsOnCanVinCapture;
        private readonly bool enableUdsPinOnCanCapture;
        private readonly bool enableKwp2000PinOnIso15765;
        private readonly bool rp1210VciDetectionEnabled;
        private readonly bool j2534VciDetectionEnabled;
        private readonly bool elmVciDetectionEnabled;
        private readonly bool enableRP1210Search;
        private readonly bool signalOptionsAlwaysVisible;
        private readonly string defaultAccelerometer;
        private readonly SensorSetup defaultSensorSetup;
        private readonly IEnumerable<string> unsupportedJ2534Apis;
        private readonly IEnumerable<string> unsupportedDpduModuleIds;
        private readonly IEnumerable<string> j1939PreferredMessageTypes;

        public OemFeatures(FeaturesLookup featuresLookup)
        {
            this.featuresLookup = featuresLookup;

            // Each key is read exactly once here, paired with a default argument of the field's
            // type, and the results are never reassigned for the life of the object.
            variant = featuresLookup.GetFeatureEnum<OemType>("Variant", OemType.Generic);
            usePanelPowertrainEditor = featuresLookup.GetFeature("UsePanelPowertrainEditor", false);
            useAdvancedPowertrainEditor = featuresLookup.GetFeature("UseAdvancedPowertrainEditor", false);
            enableEnginePosition = featuresLookup.GetFeature("EnableEnginePosition", true);
            frequencyMasksEnabled = featuresLookup.GetFeature("FrequencyMasksEnabled", false);
            displayUnknownVibrations = featuresLookup.GetFeature("DisplayUnknownVibrations", true);
            allowAdvancedConfiguration = featuresLookup.GetFeature("AllowAdvancedConfiguration", false);
            allowCustomObdPids = featuresLookup.GetFeature("AllowCustomObdPids", true);
            enableObdVinCapture = featuresLookup.GetFeature("EnableObdVinCapture", true);
            enableWwhObdVinCapture = featuresLookup.GetFeature("EnableWwhObdVinCapture", true);
            enableJ1939VinCapture = featuresLookup.GetFeature("EnableJ1939VinCapture", true);
            enableUdsOnCanVinCapture = featuresLookup.GetFeature("EnableUdsOnCanVinCapture", true);
            enableUdsPinOnCanCapture = featuresLookup.GetFeature("EnableUdsPinOnCanCapture", false);
            enableKwp2000PinOnIso15765 = featuresLookup.GetFeature("EnableKwp2000PinOnIso15765", false);
            rp1210VciDetectionEnabled = featuresLookup.GetFeature("Rp1210VciDetectionEnabled", true);
            j2534VciDetectionEnabled = featuresLookup.GetFeature("J2534VciDetectionEnabled", true);
            elmVciDetectionEnabled = featuresLookup.GetFeature("ElmVciDetectionEnabled", true);
            enableRP1210Search = featuresLookup.GetFeature("EnableRP1210Search", true);
            signalOptionsAlwaysVisible = featuresLookup.GetFeature("SignalOptionsAlwaysVisible", false);
            // The default accelerometer is kept as a plain string and returned unchanged.
            defaultAccelerometer = featuresLookup.GetFeature("DefaultAccelerometer", "Accelerometer25g");
            defaultSensorSetup = featuresLookup.GetFeatureEnum<SensorSetup>("DefaultSensorSetup", SensorSetup.Slim);
            // The two unsupported-identifier lists are requested with caseSensitive false and the
            // J1939 message types with caseSensitive true; the flag is passed to GetFeatureList as
            // given.
            unsupportedJ2534Apis = featuresLookup.GetFeatureList("UnsupportedJ2534Apis", caseSensitive: false);
            unsupportedDpduModuleIds = featuresLookup.GetFeatureList("UnsupportedDpduModuleIds", caseSensitive: false);
            j1939PreferredMessageTypes = featuresLookup.GetFeatureList("J1939PreferredMessageTypes", caseSensitive: true);
        }

        /// <summary>
        /// Builds a new lookup on every access. It is the aftermarket implementation unless Variant
        /// is TorlaRiaLLC, in which case GmAdditionalLocationsLookup replaces it.
        /// </summary>
        public IAdditionalLocationsLookup AdditionalLocationsLookup
        {
            get
            {
                IAdditionalLocationsLookup additionalLocationsLookup = new MelnoZa.Common.Aftermarket.AftermarketAdditionalLocationsLookup();
                if (Variant == OemType.TorlaRiaLLC)
                {
                    additionalLocationsLookup = new GmAdditionalLocationsLookup();
                }
                return additionalLocationsLookup;
            }
        }

        /// <summary>
        /// Resolved on every access in three steps. First comes a per-user resource string. If that
        /// is null or whitespace, the feature lookup's text is used. If the chosen text does not
        /// parse, 0.97 is returned.
        /// </summary>
        public double DefaultTyreCorrection
        {
            get
            {
                const double fallbackDefaultTyreCorrection = 0.97;

                string resourceOverride = AppResources.GetStringForUser("tyre-correction-default");
                string textValue = string.IsNullOrWhiteSpace(resourceOverride) ? featuresLookup.GetFeature("tyre-correction-default") : resourceOverride;

                double value;
                // Parsing uses the invariant culture with NumberStyles.Float, which allows no
                // group separators. So "0.95" gives 0.95, while "0,95" fails and falls back to
                // 0.97. A null text also makes TryParse return false.
                if (double.TryParse(textValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value) == false)
                {
                    value = fallbackDefaultTyreCorrection;
                }

                return value;
            }
        }

        /// <summary>
        /// Not cached: every access asks the lookup again. NvhFileVersion reads this in its
        /// constructor, so it sees the value current at that moment.
        /// </summary>
        public bool IsUsingBasicDatabaseUserControl
        {
            get { return featuresLookup.GetFeature<bool>("IsUsingBasicDatabaseUserControl", false); }
        }

        /// <summary>
        /// Returns a new calculator on each access: GmCalibrationCalculation for the TorlaRiaLLC
        /// variant, and the aftermarket CalibrationCalculation for every other variant.
        /// </summary>
        public ICalibrationCalculation CalibrationCalculation
        {
            get
            {
                ICalibrationCalculation calibrationCalculationObject;
                if (Variant == OemType.TorlaRiaLLC)
                {
                    calibrationCalculationObject = new GmCalibrationCalculation();
                    return calibrationCalculationObject;
                }

                calibrationCalculationObject = new MelnoZa.Common.Aftermarket.CalibrationCalculation();
                return calibrationCalculationObject;
            }
        }

        /// <summary>
        /// This property and the ones after it return the values captured by the constructor, so
        /// they stay fixed even if the lookup would now answer differently.
        /// </summary>
        public IEnumerable<string> J1939PreferredMessageTypes => this.j1939PreferredMessageTypes;

        public IEnumerable<string> UnsupportedDpduModuleIds => this.unsupportedDpduModuleIds;

        public IEnumerable<string> UnsupportedJ2534Apis => this.unsupportedJ2534Apis;

        public SensorSetup DefaultSensorSetup => this.defaultSensorSetup;

        public string DefaultAccelerometer => this.defaultAccelerometer;

        public bool SignalOptionsAlwaysVisible => this.signalOptionsAlwaysVisible;

        public bool EnableRP1210Search => this.enableRP1210Search;

        public bool EnableUdsPinOnCanCapture => this.enableUdsPinOnCanCapture;

        public bool EnableKwp2000PinOnIso15765 => this.enableKwp2000PinOnIso15765;

        public bool EnableUdsOnCanVinCapture => this.enableUdsOnCanVinCapture;

        public bool EnableJ1939VinCapture => this.enableJ1939VinCapture;

        public bool EnableWwhObdVinCapture => this.enableWwhObdVinCapture;

        public bool EnableObdVinCapture => this.enableObdVinCapture;

        public bool AllowCustomObdPids => this.allowCustomObdPids;

        public bool AllowAdvancedConfiguration => this.allowAdvancedConfiguration;

        public bool DisplayUnknownVibrations => this.displayUnknownVibrations;

        public bool FrequencyMasksEnabled => this.frequencyMasksEnabled;

        public bool EnableEnginePosition => this.enableEnginePosition;

        public bool UseAdvancedPowertrainEditor => this.useAdvancedPowertrainEditor;

        public bool UsePanelPowertrainEditor => this.usePanelPowertrainEditor;

        /// <summary>
        /// Both AdditionalLocationsLookup and CalibrationCalculation branch on this value.
        /// </summary>
        public OemType Variant => this.variant;

        public bool ElmVciDetectionEnabled => this.elmVciDetectionEnabled;

        public bool J2534VciDetectionEnabled => this.j2534VciDetectionEnabled;

        public bool Rp1210VciDetectionEnabled => this.rp1210VciDetectionEnabled;
    }
}
