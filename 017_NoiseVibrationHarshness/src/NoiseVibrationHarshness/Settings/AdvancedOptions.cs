/*
 * Holds the analyser's advanced settings (SPL weighting, acceleration unit, filter band, FFT size,
 * window, scan timing and display switches) and moves them to and from an AdvancedOptions XML
 * element. Every stored setting goes through the base ChangeSetting, after an optional range
 * check, and a few setters also raise a changed flag that other code can read. LoadFromXml assigns
 * each value through these setters, so loaded XML gets the same clamping and flagging as an edit.
 * SaveXML writes the same element back, and SetDefaultValues resets to base defaults and then
 * applies feature values for four settings.
 */
using System.ComponentModel;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using QuavoRix;
using MelnoZa.Common.Settings;
using NoiseVibrationHarshness.AnalyserUnit;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.DSP.FilterController;
using Velbebex.Automotive.DSP.Spectrum;

namespace NoiseVibrationHarshness.Settings
{
	public class AdvancedOptions : BaseSettings
	{
		/// <summary>The name the FFT bin count setting changes under.</summary>
		public const string FftCountSetting = "FFTBinCount";

		/// <summary>How far the playback moves at each step, in seconds (one playback interval).</summary>
		public const double MaximumPlaybackBarGranularity = 0.25;

		private const string AdvancedOptionsRootXmlElement = "AdvancedOptions";
		/// <summary>
		/// Backing fields for the XML-stored properties below, in the same order as the properties;
		/// each initial value matches the property's DefaultValue attribute.
		/// </summary>
		private SPLWeighting cim;
		private AccelerationUnitType cin;
		private Filter cio = Filter.None;
		private int cip = 15;
		private int ciq = 15;
		private int cir = 524288;
		private WindowType cis;
		private int cit = 200;
		private char ciu = 'f';
		private int civ = 5;
		private int ciw = 3;
		private bool cix;
		private bool ciy = true;
		private bool ciz;
		private bool cja;
		private bool cjb;
		private double cjc = 100.0;
		/// <summary>
		/// Exposed through the internal Lock property; ScanTimeIndex's setter takes it while it
		/// checks the index and stores it.
		/// </summary>
		private readonly Lock cjd = new Lock();

		/// <summary>
		/// The options with the defaults of the features (FFT bin count, wizard, road speed, frequency of interest).
		/// </summary>
		public AdvancedOptions(MelnoZa.Common.Security.FeaturesLookup featuresLookup)
			: base(featuresLookup)
		{
		}
		/// <summary>
		/// Scan durations that ScanTimeIndex selects from; the valid indices are 0 to 4, and
		/// ScanTime and MinScanTime read from this array.
		/// </summary>
		private readonly float[] _scanTimes = new float[5] { 0.3f, 0.5f, 1f, 2f, 3f };
		/// <summary>
		/// Backing fields for the three changed flags; setters in this class only set them, and
		/// other code reads and clears them through the public properties.
		/// </summary>
		private bool cje;
		private bool cjf;
		private bool cjg;

		[XmlElement("SplWeighting")]
		[DefaultValue(default(SPLWeighting))]
		public SPLWeighting SplWeighting
		{
			get
			{
				return cim;
			}
			set
			{
				// The flag is raised only when ChangeSetting returns true, so assigning the
				// current weighting again leaves it untouched.
				if (ChangeSetting(ref cim, value, "SplWeighting"))
				{
					SplWeightingChanged = true;
				}
			}
		}

		/// <summary>
		///     G (g unit) Scaling
		/// </summary>
		/// <remarks>
		///     See Setting: AccelerationUnitType
		/// </remarks>
		[XmlElement("GScale")]
		[DefaultValue(AccelerationUnitType.G)]
		public AccelerationUnitType AccelerationUnitType
		{
			get
			{
				return cin;
			}
			set
			{
				if (ChangeSetting(ref cin, value, "AccelerationUnitType"))
				{
					GScaleChanged = true;
				}
			}
		}

		[XmlElement("FilterType")]
		[DefaultValue(Filter.None)]
		public Filter FilterType
		{
			get
			{
				return cio;
			}
			set
			{
				if (ChangeSetting(ref cio, value, "FilterType"))
				{
					FilterChanged = true;
				}
			}
		}

		[XmlElement("LowThreshold")]
		[DefaultValue(15)]
		public int LowThreshold
		{
			get
			{
				return cip;
			}
			set
			{
				// The current value is passed in, and whatever GetDefaultValue returns is both the
				// lower bound and the replacement. If it returns 15, then 10 is stored as 15, and
				// so is anything above ConstantProvider.ith(377).
				int defaultValue = GetDefaultValue(LowThreshold, "LowThreshold");
				if (value < defaultValue || value > ConstantProvider.ith(377))
				{
					value = defaultValue;
				}
				if (ChangeSetting(ref cip, value, "LowThreshold"))
				{
					// This is an assignment, not an OR, so a change made while FilterType is the
					// zero value clears a FilterChanged that is still pending.
					FilterChanged = FilterType != 0;
				}
			}
		}

		[XmlElement("HighThreshold")]
		[DefaultValue(15)]
		public int HighThreshold
		{
			get
			{
				return ciq;
			}
			set
			{
				// Clamped the same way as LowThreshold: a value below the default or above
				// ConstantProvider.ith(377) becomes the default.
				int defaultValue = GetDefaultValue(HighThreshold, "HighThreshold");
				if (value < defaultValue || value > ConstantProvider.ith(377))
				{
					value = defaultValue;
				}
				if (ChangeSetting(ref ciq, value, "HighThreshold"))
				{
					FilterChanged = FilterType != 0;
				}
			}
		}

		/// <summary>
		///     FFT Count
		/// </summary>
		/// <remarks>
		///     See Setting: FFTCount
		/// </remarks>
		[XmlElement("FFTBinCount")]
		[Feature("FFTBinCount")]
		[DefaultValue(524288)]
		public int FftCount
		{
			get
			{
				return cir;
			}
			set
			{
				// Sizes outside 256 to 1048576 fall back to the feature value for FftCount. No
				// changed flag is raised here, and the setting name passed on is the
				// FftCountSetting text.
				if (value < 256 || value > 1048576)
				{
					value = GetFeatureValue(FftCount, nameof(FftCount));
				}
				ChangeSetting(ref cir, value, "FFTBinCount");
			}
		}

		/// <summary>
		///     Type of windowing function to use.
		/// </summary>
		/// <remarks>
		///     See Setting: WindowType
		/// </remarks>
		[XmlElement("WindowType")]
		[DefaultValue(default(WindowType))]
		public WindowType Window
		{
			get
			{
				return cis;
			}
			set
			{
				ChangeSetting(ref cis, value, "WindowType");
			}
		}

		/// <summary>
		///     Maximum frequency selectable to analyse (value portion)
		/// </summary>
		/// <remarks>
		///     See Setting: MaxFreqOfInterest
		/// </remarks>
		[XmlElement("MaxFreqOfInterest")]
		[Feature("MaxFreqOfInterest")]
		[DefaultValue(200)]
		public int MaxFrequencyOfInterestValue
		{
			get
			{
				return cit;
			}
			set
			{
				// Not range-checked; the companion unit character is held separately in
				// MaxFrequencyOfInterestUnits.
				ChangeSetting(ref cit, value, "MaxFreqOfInterest");
			}
		}

		/// <summary>
		///     Maximum frequency selectable to analyse (units portion)
		/// </summary>
		[DefaultValue('f')]
		public char MaxFrequencyOfInterestUnits
		{
			get
			{
				return ciu;
			}
			set
			{
				// This property has no XmlElement attribute; SaveXML and LoadFromXml move it by
				// hand as a byte under the same element name.
				ChangeSetting(ref ciu, value, "MaxFreqOfInterestUnits");
			}
		}

		/// <summary>
		///     Sets the number of harmonic lines to display in frequency plot
		/// </summary>
		[XmlElement("HarmonicMarkerCount")]
		[DefaultValue(5)]
		public int HarmonicMarkerCount
		{
			get
			{
				return civ;
			}
			set
			{
				ChangeSetting(ref civ, value, "HarmonicMarkerCount");
			}
		}

		/// <summary>
		///     Scan time (when hardware scan mode is started up) index, out of the _scanTimes list
		/// </summary>
		[XmlElement("scantime")]
		[DefaultValue(3)]
		public int ScanTimeIndex
		{
			get
			{
				return ciw;
			}
			set
			{
				// The shared lock keeps the check and the store together, so ScanTime never sees
				// an index that has not been checked. An out-of-range value such as 7 becomes 3,
				// which gives a ScanTime of 2 seconds.
				lock (Lock)
				{
					if (value < 0 || value > _scanTimes.Length - 1)
					{
						value = 3;
					}
					ChangeSetting(ref ciw, value, "scantime");
				}
			}
		}

		/// <summary>
		///     Advanced mode 0=No, 1=Yes
		/// </summary>
		[XmlElement("AdvancedMode")]
		[DefaultValue(false)]
		public bool AdvancedMode
		{
			get
			{
				return cix;
			}
			set
			{
				ChangeSetting(ref cix, value, "AdvancedMode");
			}
		}

		/// <summary>
		///     0=Hide the NVH wizard menu / 1=Show the NVH wizard menu
		/// </summary>
		/// <remarks>
		///     See Feature: NVHWizard
		/// </remarks>
		[XmlElement("EnableNvhWizard")]
		[Feature("NVHWizard")]
		[DefaultValue(true)]
		public bool EnableNvhWizard
		{
			get
			{
				return ciy;
			}
			set
			{
				ChangeSetting(ref ciy, value, "EnableNvhWizard");
			}
		}

		/// <summary>
		///     When enabled, the road speed will be calculated instead of received
		/// </summary>
		[XmlElement("CalculateRoadSpeed")]
		[Feature("CalculateRoadSpeed")]
		[DefaultValue(false)]
		public bool CalculateRoadSpeed
		{
			get
			{
				return ciz;
			}
			set
			{
				ChangeSetting(ref ciz, value, "CalculateRoadSpeed");
			}
		}

		/// <summary>
		///     0=Advanced Powertrain Configuration is hidden from UI / 1=Advanced Powertrain Configuration is shown on UI
		///     <br></br>
		///     This page is disabled for end users by default
		/// </summary>
		[XmlElement("DisplayAdvancedPowertrainConfiguration")]
		[Feature("DisplayAdvancedPowertrainConfiguration")]
		[DefaultValue(false)]
		public bool DisplayAdvancedPowertrainConfiguration
		{
			get
			{
				return cja;
			}
			set
			{
				ChangeSetting(ref cja, value, "DisplayAdvancedPowertrainConfiguration");
			}
		}

		/// <summary>
		///     0=Hide vehicle diagram / 1=Show vehicle diagram
		///     <br></br>
		///     This page is hidden for end users by default
		/// </summary>
		[XmlElement("DisplayVehicleDiagram")]
		[Feature("DisplayVehicleDiagram")]
		[DefaultValue(false)]
		public bool DisplayVehicleDiagram
		{
			get
			{
				return cjb;
			}
			set
			{
				ChangeSetting(ref cjb, value, "DisplayVehicleDiagram");
			}
		}

		[XmlElement("VehicleScanInterval")]
		[Feature("VehicleScanInterval")]
		[DefaultValue(100.0)]
		public double VehicleScanInterval
		{
			get
			{
				return cjc;
			}
			set
			{
				// Stored exactly as given, with no range check.
				ChangeSetting(ref cjc, value, "VehicleScanInterval");
			}
		}

		[XmlIgnore]
		internal Lock Lock => cjd;

		[XmlIgnore]
		public float ScanTime => _scanTimes[ScanTimeIndex];

		[XmlIgnore]
		public float MinScanTime => _scanTimes[0];

		[XmlIgnore]
		public bool SplWeightingChanged
		{
			get
			{
				return cje;
			}
			set
			{
				cje = value;
			}
		}

		[XmlIgnore]
		public bool FilterChanged
		{
			get
			{
				return cjf;
			}
			set
			{
				cjf = value;
			}
		}

		[XmlIgnore]
		public bool GScaleChanged
		{
			get
			{
				return cjg;
			}
			set
			{
				cjg = value;
			}
		}

		public FilterParameters GetFilterParameters()
		{
			// Each cutoff is zeroed when the filter type does not use it. For HighPass with
			// LowThreshold 20 and HighThreshold 50, the result is low 0 and high 50; for LowPass,
			// the result is low 20 and high 0; BandPass and BandReject keep both.
			float lowFrequencyHz = ((FilterType == Filter.None || FilterType == Filter.HighPass) ? 0f : ((float)LowThreshold));
			Filter filterType = FilterType;
			float highFrequencyHz = ((filterType == Filter.None || filterType == Filter.LowPass) ? 0f : ((float)HighThreshold));
			return new FilterParameters(FilterType, lowFrequencyHz, highFrequencyHz);
		}

		public override void SetDefaultValues()
		{
			// Base defaults come first so that the four feature-backed values set next take
			// precedence over them.
			base.SetDefaultValues();
			SetFeatureValue(FftCount);
			SetFeatureValue(EnableNvhWizard);
			SetFeatureValue(CalculateRoadSpeed);
			SetFeatureValue(MaxFrequencyOfInterestValue);
		}

		public void SaveXML(XmlWriter writer)
		{
			writer.WriteStartElement("AdvancedOptions");
			WriteAllValuesToXml(writer);
			// The char is cast to a byte, and LoadFromXml casts it back to char.
			XmlDocumentTools.WriteElement(writer, "MaxFreqOfInterestUnits", (byte)MaxFrequencyOfInterestUnits);
			writer.WriteEndElement();
		}

		public void LoadFromXml(XmlNode customSettingsNode)
		{
			// The settings live in an AdvancedOptions child of the node passed in, which is the
			// element SaveXML writes.
			XmlNode xmlNode = customSettingsNode?.SelectSingleNode("AdvancedOptions");
			// Each read takes its fallback from GetDefaultValue, or from GetFeatureValue for
			// feature-backed settings, when the element is absent. Every value goes through its
			// setter, so clamping applies and changed flags may be raised.
			HarmonicMarkerCount = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(HarmonicMarkerCount, "HarmonicMarkerCount"), GetDefaultValue(HarmonicMarkerCount, "HarmonicMarkerCount"));
			SplWeighting = XmlDocumentTools.ReadElementAsEnum(xmlNode, GetXmlName(SplWeighting, "SplWeighting"), GetDefaultValue(SplWeighting, "SplWeighting"));
			VehicleScanInterval = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(VehicleScanInterval, "VehicleScanInterval"), GetDefaultValue(VehicleScanInterval, "VehicleScanInterval"));
			Window = XmlDocumentTools.ReadElementAsEnum(xmlNode, GetXmlName(Window, nameof(Window)), GetDefaultValue(Window, nameof(Window)));
			DisplayAdvancedPowertrainConfiguration = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(DisplayAdvancedPowertrainConfiguration, "DisplayAdvancedPowertrainConfiguration"), GetDefaultValue(DisplayAdvancedPowertrainConfiguration, "DisplayAdvancedPowertrainConfiguration"));
			DisplayVehicleDiagram = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(DisplayVehicleDiagram, "DisplayVehicleDiagram"), GetDefaultValue(DisplayVehicleDiagram, "DisplayVehicleDiagram"));
			ScanTimeIndex = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(ScanTimeIndex, nameof(ScanTimeIndex)), GetDefaultValue(ScanTimeIndex, nameof(ScanTimeIndex)));
			AdvancedMode = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(AdvancedMode, "AdvancedMode"), GetDefaultValue(AdvancedMode, "AdvancedMode"));
			CalculateRoadSpeed = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(CalculateRoadSpeed, "CalculateRoadSpeed"), GetFeatureValue(CalculateRoadSpeed, "CalculateRoadSpeed"));
			// The thresholds are read before FilterType, so the FilterChanged they compute uses
			// the filter type held before this load; the FilterType assignment below can then set
			// the flag again.
			HighThreshold = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(HighThreshold, "HighThreshold"), GetDefaultValue(HighThreshold, "HighThreshold"));
			EnableNvhWizard = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(EnableNvhWizard, "EnableNvhWizard"), GetFeatureValue(EnableNvhWizard, "EnableNvhWizard"));
			FftCount = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(FftCount, nameof(FftCount)), GetFeatureValue(FftCount, nameof(FftCount)));
			LowThreshold = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(LowThreshold, "LowThreshold"), GetDefaultValue(LowThreshold, "LowThreshold"));
			AccelerationUnitType = XmlDocumentTools.ReadElementAsEnum(xmlNode, GetXmlName(AccelerationUnitType, nameof(AccelerationUnitType)), GetDefaultValue(AccelerationUnitType, nameof(AccelerationUnitType)));
			// When no FilterType element exists, the type comes from boolean elements checked in a
			// fixed order: BandPass, HighPass, LowPass and then StopBandt. The first one that is
			// true wins, and if none is, the type is None.
			string xmlName = GetXmlName(FilterType, "FilterType");
			if (XmlDocumentTools.NodeExists(xmlNode, GetXmlName(FilterType, "FilterType")))
			{
				FilterType = XmlDocumentTools.ReadElementAsEnum(xmlNode, xmlName, GetDefaultValue(FilterType, "FilterType"));
			}
			else if (XmlDocumentTools.ReadElement(xmlNode, "BandPassWeighting", defaultValue: false))
			{
				FilterType = Filter.BandPass;
			}
			else if (XmlDocumentTools.ReadElement(xmlNode, "HighPassWeighting", defaultValue: false))
			{
				FilterType = Filter.HighPass;
			}
			else if (XmlDocumentTools.ReadElement(xmlNode, "LowPassWeighting", defaultValue: false))
			{
				FilterType = Filter.LowPass;
			}
			else if (XmlDocumentTools.ReadElement(xmlNode, "StopBandtWeighting", defaultValue: false))
			{
				FilterType = Filter.BandReject;
			}
			else
			{
				FilterType = Filter.None;
			}
			MaxFrequencyOfInterestValue = XmlDocumentTools.ReadElement(xmlNode, GetXmlName(MaxFrequencyOfInterestValue, nameof(MaxFrequencyOfInterestValue)), GetFeatureValue(MaxFrequencyOfInterestValue, nameof(MaxFrequencyOfInterestValue)));
			// The stored byte is read back and cast to char, using the byte of the default unit
			// character when the element is absent.
			MaxFrequencyOfInterestUnits = (char)XmlDocumentTools.ReadElement(xmlNode, "MaxFreqOfInterestUnits", (byte)GetDefaultValue(MaxFrequencyOfInterestUnits, nameof(MaxFrequencyOfInterestUnits)));
		}
	}
}
