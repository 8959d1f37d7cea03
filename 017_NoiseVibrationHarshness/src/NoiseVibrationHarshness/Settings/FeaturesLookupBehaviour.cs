/*
 * Supplies configuration values and OEM-specific helper objects, reading each value from the
 * FeaturesLookup singleton with a built-in default where one is given. Variant parses the OEM
 * feature into OemType each time it is read. The two factory properties use that value to choose
 * between the general implementation and the Gm implementation. Nothing is cached, so every access
 * reads the settings again and creates a new helper instance.
 */
using MelnoZa.Common.Aftermarket;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.Oem;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using Velbebex.Common;
using Velbebex.Devices;
using System;
using System.Globalization;

namespace NoiseVibrationHarshness.Settings
{
    /// <summary>
    /// Internal / non-OEM FeatureLookup behaviour class
    /// </summary>
    public class FeaturesLookupBehaviour : IFeaturesLookupBehaviour
    {
        /// <summary>
        /// A method to get a class for handling additional location data streams.
        /// </summary>
        public IAdditionalLocationsLookup AdditionalLocationsLookup
        {
            get
            {
                // The aftermarket lookup is the fallback; only the Gm variant replaces it.
                IAdditionalLocationsLookup additionalLocationsLookup = new AftermarketAdditionalLocationsLookup();

                if (Variant == OemType.Gm)
                {
                    additionalLocationsLookup = new GmAdditionalLocationsLookup();
                }

                return additionalLocationsLookup;

            }
        }
        public string DefaultAccelerometer
        {
            get
            {
                return FeaturesLookup.GetInstance().GetFeature(FeatureKeys.DefaultAccelerometerConfiguration, FeatureDefaultValues.AccelerometerConfiguration);
            }
        }

        /// <summary>
        /// Gets the default tyre correction (in metres).
        /// </summary>
        public double DefaultTyreCorrection
        {
            get
            {
                var localResult = AppResources.GetString(FeatureKeys.DefaultTyreCorrection, true, false);
                // A non-blank application resource overrides the feature setting. A blank or
                // whitespace-only resource falls through to the feature lookup.
                var aResult = string.IsNullOrWhiteSpace(localResult) ? FeaturesLookup.GetInstance().GetFeature(FeatureKeys.DefaultTyreCorrection) : localResult;

                // Invariant culture makes "0.35" parse the same on every system locale. Float
                // style does not allow thousands separators, so "0,35" fails.
                var successfulParse = double.TryParse(aResult,
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture, out double aSetting);

                // NaN marks a missing or unparsable setting. Callers have to test for it with
                // double.IsNaN, because NaN compares unequal to every value, including itself.
                return successfulParse == false ? double.NaN : aSetting;
            }
        }

        /// <summary>
        /// Gets a bool indicating whether the signaldb user control is the basic or advanced variant.
        /// </summary>
        public bool IsUsingBasicDatabaseUserControl
        {
            get
            {
                return FeaturesLookup.GetInstance().GetFeature<bool>(FeatureKeys.DefaultBasicDatabaseControlConfiguration, FeatureDefaultValues.BasicDatabaseControlConfiguration);
            }
        }
        public ICalibrationCalculation CalibrationCalculation
        {
            get
            {
                // A new instance is created on every access; the general calculation is used
                // unless the variant is Gm.
                ICalibrationCalculation calibrationCalculation = new CalibrationCalculation();
                if (Variant == OemType.Gm)
                {
                    calibrationCalculation = new GmCalibrationCalculation();
                }

                return calibrationCalculation;
            }

        }

        /// <summary>
        /// Gets a bool determining if the NVH wizard features
        /// are enabled.
        /// </summary>
        public bool EnableNvhWizard
        {
            get
            {
                return FeaturesLookup.GetInstance().GetFeature<bool>(FeatureKeys.DefaultNvhWizardConfiguration, FeatureDefaultValues.NvhWizardConfiguration);
            }
        }

        public bool CalculateRoadSpeed
        {
            get
            {
                return FeaturesLookup.GetInstance().GetFeature<bool>(FeatureKeys.CalculateRoadSpeed, FeatureDefaultValues.CalculateRoadSpeed);
            }
        }
        public OemType Variant
        {
            get
            {
                // When the feature is missing or does not match an enum name or number, TryParse
                // leaves aVariant at default(OemType), the enum's zero value, and that value
                // becomes the variant.
                _ = Enum.TryParse(FeaturesLookup.GetInstance().GetFeature(FeatureKeys.OemVariant), out OemType aVariant);
                return aVariant;
            }
        }
    }
}
