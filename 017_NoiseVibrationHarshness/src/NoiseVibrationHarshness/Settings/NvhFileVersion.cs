/*
 * Reports which features data of a given stored version carries by comparing that version against
 * fixed version thresholds. Readers of older data use it to decide which fields to expect. The CVT
 * decision also depends on one flag. The constructor sets that flag from the OEM features, and
 * SetReadCvtDataFromXml later overwrites it, so CanReadCvtData reflects whichever of the two ran
 * last.
 */
using NoiseVibrationHarshness.Vibrations;
using System;
using System.IO;
using System.Xml;

namespace NoiseVibrationHarshness.Settings
{
    public class NvhFileVersion
    {
        private Version fileVersion;
        private const string SupportsFractionalWheelSizesFileVersion = "1.7.19.7";
        private const string CanReadAccelerometerBinaryRangeFileVersion = "1.8.3.1225";
        private const string DisplayRangesAddedToXmlFileVersion = "1.8.3.1251";
        private const string FirstVersionSupportingCustomPulleysRatios = "1.9.0.1528";
        private const string FirstVersionSupportingCvtRatiosFromNvh = "1.8.3.1275";
        private const string FirstVersionSavingPulleySpeedValuesAsWellAsDiameterValues = "1.12.1.3934";
        /// <summary>
        /// When true, CanReadCvtData returns false whatever the gear type or version.
        /// </summary>
        private bool readPowertrainCommunicationConfigNowChanged = false;

        public NvhFileVersion(Version fileVersion, IOemFeatures oemFeatures)
        {
            this.fileVersion = fileVersion;
            // A null oemFeatures throws here; the flag starts true only when basic database user
            // control is off.
            readPowertrainCommunicationConfigNowChanged = oemFeatures.IsUsingBasicDatabaseUserControl == false;
        }

        public bool SupportsFractionalWheelSizes
        {
            get { return fileVersion >= new Version(SupportsFractionalWheelSizesFileVersion); }
        }

        public bool SupportsCustomPulleysRatios
        {
            get { return fileVersion >= new Version(FirstVersionSupportingCustomPulleysRatios); }
        }

        public bool SupportsPulleySpeedValuesAsWellAsDiameterValues
        {
            get { return fileVersion >= new Version(FirstVersionSavingPulleySpeedValuesAsWellAsDiameterValues); }
        }

        public bool CanReadAccelerometerBinaryRange
        {
            // True only in a window: above 1.8.3.1225 and up to and including 1.8.3.1251. For
            // 1.8.3.1240, DisplayRangesAddedToXml is false and 1240 > 1225, so the result is true.
            // For 1.8.3.1251 the strict > also leaves DisplayRangesAddedToXml false, so the result
            // is true. Any version above 1.8.3.1251 returns false.
            get { return DisplayRangesAddedToXml ? false : fileVersion > new Version(CanReadAccelerometerBinaryRangeFileVersion); }
        }

        public bool DisplayRangesAddedToXml
        {
            get { return fileVersion > new Version(DisplayRangesAddedToXmlFileVersion); }
        }

        public static void ReadCvtData(BinaryReader br)
        {
            // Consumes two doubles without keeping them, so the reader is positioned after them
            // for whatever is read next.
            br.ReadDouble();
            br.ReadDouble();
        }

        public bool CanReadCvtData(TransmissionGearType gearType)
        {
            // All three conditions must hold. For example, a CVT gear type with the flag false at
            // version 1.8.3.1274 yields true, while the same setup at 1.8.3.1275 yields false.
            return
                gearType == TransmissionGearType.CVT &&
                readPowertrainCommunicationConfigNowChanged == false &&
                fileVersion < new Version(FirstVersionSupportingCvtRatiosFromNvh);
        }

        public void SetReadCvtDataFromXml(XmlNode customSettingsNode)
        {
            XmlNode asctronic = customSettingsNode.SelectSingleNode("Asctronic");
            // An Asctronic child sets the flag and so turns CanReadCvtData off; its absence clears
            // the flag even if the constructor had set it.
            readPowertrainCommunicationConfigNowChanged = asctronic != null;
        }
    }
}
