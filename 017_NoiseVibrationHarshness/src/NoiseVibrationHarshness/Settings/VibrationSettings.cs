using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Linq;
using MelnoZa.Common.Settings;
using Velbebex.Automotive;
using Velbebex.Automotive.OBD;
using Velbebex.Numerics;
using Velbebex.Devices;
using BrivaVik.Units;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using static MelnoZa.Common.Properties.Resources;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Automotive.DSP;

namespace NoiseVibrationHarshness.Settings
{
	public partial class VibrationSettings : BaseSettings
	{
		private const string DisplayModeElementName="DisplayMode";

		/// <summary>
		/// This is raised before NotifyDisplayModeChanged whenever the display mode actually
		/// changes.
		/// </summary>
		public event System.Action PerformCancellationRequest;

		public event System.Action NotifyConfigurationChanged;

		public event System.Action<DisplayMode> NotifyDisplayModeChanged;

		public event System.Action<NumericRange<double>> NotifyHorizontalGraphRangeChanged;

		/// <summary>
		/// This event is private, so it can only be subscribed to through
		/// AddFunctionGeneratorListener.
		/// </summary>
		private event System.Action<FunctionGeneratorState> FunctionGeneratorStateChanged;

		public static bool HideBncPlusModesNowHandledByMainBncMode { get; } = true;

		private readonly ReadOnlyProperty<IDeviceProbeStatus[]> channelProbeStatuses;
		private readonly AdvancedOptions advancedOptions;
		private List<DisplayChannel> displayChannels=new();
		private IConverter? converter;
		private NoiseVibrationHarshness.Tach.TachInputType tachInputType;
		private IFileLoadingBehaviour fileLoadingBehavior;
		private NoiseVibrationHarshness.AnalyserUnit.VibrationAnalyserAllChannelResults? currentResultsSet;
		private DisplayMode currentDisplayMode;
		private FunctionGeneratorState functionGeneratorState;

		/// <summary>
		/// Initialize an instance of <see cref="VibrationSettings"/>.
		/// </summary>
		public VibrationSettings(IOemFeatures oemFeatures,[FromKeyedServices("ChannelProbeStatuses")] ReadOnlyProperty<IDeviceProbeStatus[]> channelProbeStatusesProperty, AdvancedOptions advancedOptions) : base(null)
		{
			channelProbeStatuses=channelProbeStatusesProperty;
			OemFeatures=oemFeatures;
			// This must follow the OemFeatures assignment, because it reads the default tyre
			// correction from it.
			TireCorrectionFactorLookup=new(OemFeatures.DefaultTyreCorrection);
			this.advancedOptions=advancedOptions;
			FileLoadingBehavior=new Gui.ChannelSetup.NoFileLoadingBehaviour();
			// No listeners exist yet at this point, so this initial inactive, muted state reaches
			// listeners only when they are added.
			FunctionGeneratorState=new FunctionGeneratorState{Active=false, Muted=true};
			// The hardware configuration receives a callback and a getter rather than a snapshot,
			// so it always sees the current channels configuration. The advancedOptions field must
			// already be assigned, because the AdvancedOptions property reads it.
			NvhHardwareConfiguration = new (PublishAllChannelInformation, ()=>ChannelsConfiguration, OemFeatures, AdvancedOptions);
			CustomObdiiStoringClass=new();
		}

		public NvhHardwareConfiguration NvhHardwareConfiguration { get; private set; }
		public CustomObdiiStoringClass CustomObdiiStoringClass { get; }
		/// <summary>Gets the tire correction factor lookup.</summary>
		public TireCorrectionFactorsLookup TireCorrectionFactorLookup { get; }

		/// <summary>Gets the features of the OEM that we should use to configure the software.</summary>
		public IOemFeatures OemFeatures { get; }

		/// <summary>
		/// Gets the sample rate, limited by the minimum sensor sample rate.
		/// </summary>
		public int SampleRate => Math.Min(CoreConstants.OptimalSampleRate, NvhHardwareConfiguration.MinSensorSampleRate);

		[Obsolete("The AdvancedOptions are now available directly from the service provider. External uses of this should be migrated.")]
		public AdvancedOptions AdvancedOptions => advancedOptions;

		/// <summary>Flag indicating whether the current channel setup is IEPE or not.</summary>
		/// <remarks>This would return true for microphones.</remarks>
		public bool IsIepe => NvhHardwareConfiguration.IsIepe;

		/// <summary>Publish the list of all available sensor setups.</summary>
		public ReadOnlyCollection<SensorSetupItem> AllAvailableSensorSetups
		{
			get
			{
				List<SensorSetupItem> available = [
					new(SensorSetup.Single, VibrationSettings_GetSupportedModes_Single),
					new(SensorSetup.TriAxis, VibrationSettings_GetSupportedModes_TriAxis),
					new(SensorSetup.Multiple, VibrationSettings_GetSupportedModes_Multiple),
					new(SensorSetup.Bulldog, VibrationSettings_GetSupportedModes_Bulldog),
					new(SensorSetup.BulldogPlusSingleChannel, VibrationSettings_GetSupportedModes_Bulldog_plus_Single_Channel),
					new(SensorSetup.BncPlusMicrophone, VibrationSettings_GetSupportedModes_BncPlusMicrophone),
					new(SensorSetup.TriaxialPlusBncPlusMicrophone, VibrationSettings_GetSupportedModes_Triaxial_plus_BncPlusMicrophone),
					new(SensorSetup.BncPlus, VibrationSettings_GetSupportedModes_BncPlus),
				];

				// The insert happens before the filter below, so index 2 places this entry
				// straight after Single and TriAxis.
				if(Converter is null || FileLoadingBehavior.LessThan3ChannelBehaviour.RevertToFourChannelDevice  ||  ChannelsConfiguration.ConfigurationBehaviour.MaxChannelBehaviour.SupportThreePlusOne)available.Insert(2, new(SensorSetup.ThreeAxisPlusSingleChannel, VibrationSettings_GetSupportedModes_Three_Axis_plus_Single_Channel)); // The three axis plus single channel mode is offered unless a connected device supports neither a fourth channel nor three plus one
				// This flag is always true, so Bulldog, BncPlusMicrophone and
				// TriaxialPlusBncPlusMicrophone are never offered, while BulldogPlusSingleChannel
				// and BncPlus still are.
				if (HideBncPlusModesNowHandledByMainBncMode) available = available.Where(a => a.SensorSetup is not SensorSetup.Bulldog and not SensorSetup.BncPlusMicrophone and not SensorSetup.TriaxialPlusBncPlusMicrophone).ToList();
				return new(available);
			}
		}

		/// <summary>
		/// Gets the <see cref="ChannelsConfiguration"/> applying this configuration hints such as the number of channels etc.
		/// </summary>
		public ChannelsConfiguration<NvhChannelsConfigurationBehaviour> ChannelsConfiguration
		{
			get
			{
				// A new configuration is built on every read from the current converter, tach
				// input type, file loading behaviour and display channels, so later changes to any
				// of these show up on the next read and never in an instance already handed out.
				NvhChannelsConfigurationBehaviour configurationBehaviour=new(NvhHardwareConfiguration, Converter, TachInputType, FileLoadingBehavior, OemFeatures, DisplayChannels, channelProbeStatuses);
				return new ChannelsConfiguration<NvhChannelsConfigurationBehaviour>(configurationBehaviour);
			}
		}

		/// <summary>Gets or sets the list of display channels.</summary>
		public List<DisplayChannel> DisplayChannels
		{
			// The live list is returned, so changes made by callers affect these settings
			// directly. ResetDisplayChannels and LoadFromXml replace it as a whole.
			get => displayChannels;
			private set => displayChannels=value;
		}

		/// <summary>Keep a reference to the converter.</summary>
		/// <remarks>We need to store this to finish the load setup that has a tach input channel and other aspects. Because the available scopes do not contain the converter, we cannot work out the converter as the load setup populates the info, and therefore we have to store it seperately here for use once the whole config has been populated.</remarks>
		public IConverter? Converter
		{
			[Pure]
			get => converter;

			set => ChangeSetting(ref converter, value);
		}

		/// <summary>Gets or sets the auto tach input type.</summary>
		/// <value>The type of the tach input.</value>
		public NoiseVibrationHarshness.Tach.TachInputType TachInputType
		{
			get => tachInputType;
			set => ChangeSetting(ref tachInputType, value);
		}

		/// <summary>Gets the file load behaviour.</summary>
		public IFileLoadingBehaviour FileLoadingBehavior
		{
			get => fileLoadingBehavior;
			set => ChangeSetting(ref fileLoadingBehavior, value);
		}

		/// <summary>Gets or sets the current analyser results for all channels.</summary>
		public NoiseVibrationHarshness.AnalyserUnit.VibrationAnalyserAllChannelResults? CurrentResultsSet
		{
			get => currentResultsSet;
			set => ChangeSetting(ref currentResultsSet, value);
		}

		/// <summary>
		/// Gets or sets the current <see cref="DisplayMode"/> being used.
		/// </summary>
		public DisplayMode CurrentDisplayMode
		{
			get => currentDisplayMode;

			set
			{
				// Both events fire only on an actual change. Cancellation is requested before
				// listeners learn the new mode, so work in progress for the old mode is stopped
				// first.
				if (ChangeSetting(ref currentDisplayMode, value))
				{
					PerformCancellationRequest?.Invoke();
					NotifyDisplayModeChanged?.Invoke(value);
				}
			}
		}
		public FunctionGeneratorState FunctionGeneratorState
		{
			get => functionGeneratorState;

			set
			{
				if (ChangeSetting(ref functionGeneratorState, value))
				{
					OnNotifyFunctionGeneratorEnabledChanged(functionGeneratorState);
				}
			}
		}

		/// <summary>Load the current <see cref="DisplayMode"/> from the specified <paramref name="channelOptionsNode"/>.</summary>
		/// <remarks>Defaults to <see cref="DisplayMode.SingleAxis"/> if not present.</remarks>
		/// <param name="channelOptionsNode">Specifies the channel options node.</param>
		/// <returns>The <see cref="DisplayMode"/>.</returns>
		public static DisplayMode LoadDisplayModeFromXml(System.Xml.XmlNode channelOptionsNode)
		{
			int displayMode=(int)DisplayMode.SingleAxis;
			// The mode is stored as its integer value, the same form SaveDisplayModeAsXml writes,
			// so renumbering DisplayMode changes the meaning of saved files. A missing element
			// yields SingleAxis.
			displayMode=channelOptionsNode.ReadElement<int>(DisplayModeElementName, displayMode);
			return (DisplayMode)displayMode;
		}

		/// <summary>Save the <paramref name="displayMode"/>.</summary>
		/// <param name="xmlWriter">Specifies the XML writer.</param>
		/// <param name="displayMode">Specifies the display mode.</param>
		public static void SaveDisplayModeAsXml(System.Xml.XmlWriter xmlWriter, DisplayMode displayMode)
		{
			xmlWriter.WriteElement(DisplayModeElementName, (int)displayMode);
		}

		/// <summary>
		/// Get the correct unit to use given the <see cref="AccelerationUnitType"/> stored in the <see cref="AdvancedOptions"/>.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		/// <param name="gScale">Specifies the unit system used.</param>
		/// <param name="forTimeDomain">true to use the time domain.</param>
		/// <returns>The acceleration unit.</returns>
		public static SIUnitBase GetAccelerationUnit(NoiseVibrationHarshness.AnalyserUnit.AccelerationUnitType gScale,bool forTimeDomain = false)
		{
			// dB g is used only for frequency-domain views. Time-domain views show linear g. Any
			// other value throws.
			return gScale switch
			{
				NoiseVibrationHarshness.AnalyserUnit.AccelerationUnitType.G=>GForceBase.Instance,
				NoiseVibrationHarshness.AnalyserUnit.AccelerationUnitType.DbG=>forTimeDomain ? GForceBase.Instance : GForceDecibelBase.Instance,
				NoiseVibrationHarshness.AnalyserUnit.AccelerationUnitType.Ms2=>SiAccelerationBase.Instance,
				_=> throw new ArgumentOutOfRangeException(nameof(gScale), gScale, null),
			};
		}

		/// <summary>Gets the unit that measures sound pressure in the specified <paramref name="splWeighting" />.</summary>
		/// <param name="splWeighting">Specifies the <see cref="SPLWeighting"  /> for which to get the unit.</param>
		/// <returns>A unit representing the specified <paramref name="splWeighting" />.</returns>
		public static SIUnitBase GetSoundPressureUnit(SPLWeighting splWeighting)
		{
			// Any weighting other than A, B or C falls back to unweighted dB SPL.
			return splWeighting switch
			{
				SPLWeighting.A=>Decibel.DecibelABase.Instance,
				SPLWeighting.B=>Decibel.DecibelBBase.Instance,
				SPLWeighting.C=>Decibel.DecibelCBase.Instance,
				_=>Decibel.DecibelSplBase.Instance,
			};
		}

		/// <summary>Resets the graphs range back to the default frequency range.</summary>
		public void ResetHorizontalGraphRange()
		{
			// Nothing is computed while no listener is subscribed.
			if (NotifyHorizontalGraphRangeChanged is not null)
			{
				UnitBase xAxisUnits=FrequencyUnitFactory.Create(AdvancedOptions.MaxFrequencyOfInterestUnits);
				// The sensor limit is in Hz, and the chosen units only scale the axis. For
				// example, a 1000 interest value against an 800 Hz sensor gives 800, and in RPM or
				// CPM the axis shows 0 to 48000.
				int newRange=Math.Min(AdvancedOptions.MaxFrequencyOfInterestValue, NvhHardwareConfiguration.MaximumSensorFrequencyResponseInHz);

				int xAxisMaximum=xAxisUnits is FrequencyRpm or FrequencyCpm ? newRange * 60 : newRange;

				NumericRange<double> horizontalGraphRange=new(0.0, xAxisMaximum);

				NotifyHorizontalGraphRangeChanged.Invoke(horizontalGraphRange);
			}
		}


		/// <summary>Gets the <see cref="VoltageRangesSource"/> for the specified <paramref name="nvhBoxConfiguration"/>.</summary>
		/// <param name="nvhBoxConfiguration">Specifies the NVH box configuration.</param>
		/// <returns>The <see cref="VoltageRangesSource"/>.</returns>
		public VoltageRangesSource GetAvailableVoltageRanges(NvhBoxConfiguration nvhBoxConfiguration)
		{
			var availableVoltageRanges=NvhHardwareConfiguration.GetAvailableVoltageRanges();
			return nvhBoxConfiguration.GetVoltageRangesSource(availableVoltageRanges, AdvancedOptions.AdvancedMode);
		}

		/// <summary>
		/// Resets the display channel list. This would normally be done after changing the number of channels in the configuration.
		/// </summary>
		public void ResetDisplayChannels()
		{
			DisplayChannels=DisplayChannel.CreateDisplayChannelList(ChannelsConfiguration);
		}
		/// <summary>Save the settings using the <paramref name="writer"/> XMLWriter.</summary>
		/// <param name="writer">Specifies the XML writer.</param>
		/// <param name="savingDestination"></param>
		public void SaveXml(System.Xml.XmlWriter writer,FileSavingDestination savingDestination)
		{
			DisplayChannels.ForEach(a=>a.WriteAsXml(writer));
			// OBD data is saved with the disk flag set only when the destination is Disk.
			CustomObdiiStoringClass.SaveAsXml(writer, savingDestination==FileSavingDestination.Disk);
			NvhHardwareConfiguration.SaveAsXml(writer);
			SaveDisplayModeAsXml(writer, CurrentDisplayMode);
		}

		/// <summary>Performs post-load configuration, re-connecting lists of derived settings.</summary>
#pragma warning disable CS1573
		public void LoadFromXml(System.Xml.XmlNode channelOptionsNode, Velbebex.Automotive.LoadedXmlFileSource? loadedXmlFileSource)
#pragma warning restore CS1573
		{
			// Legacy support is chosen by whether the element is present at all. If it is present
			// but cannot be read, it is treated as 1.
			HardwareConfiguration.LegacyVoltageRangeSupportBase legacyVoltageRangeSupport=channelOptionsNode.SelectSingleNode("Three_Channels_of_15V_or_100mV") is null?
				new HardwareConfiguration.NoLegacyVoltageRangeSupport():
				new HardwareConfiguration.LegacyVoltageRangeSupport(channelOptionsNode.ReadElement<int>("Three_Channels_of_15V_or_100mV", 1));

			// The hardware configuration must be loaded first, because the single-sensor check and
			// the display channel load below both depend on its sensor setup. A null file source
			// is passed as its default value.
			NvhHardwareConfiguration.LoadFromXml(channelOptionsNode, loadedXmlFileSource.GetValueOrDefault(), legacyVoltageRangeSupport);

			// If the value changes, this raises the cancellation request and the display mode
			// notification. The check below can raise them a second time.
			CurrentDisplayMode=LoadDisplayModeFromXml(channelOptionsNode);

			// With a single sensor we have to use overall display mode. The previous file might have a different display mode set as the current display mode.
			if (NvhHardwareConfiguration.SensorSetup is SensorSetup.Single && CurrentDisplayMode is not DisplayMode.SingleAxis)
			{
				CurrentDisplayMode=DisplayMode.SingleAxis;
			}
			var channels=DisplayChannel.LoadFromXml(channelOptionsNode, ChannelsConfiguration);
			// An empty result keeps the existing display channels. A non-empty result replaces
			// them with a new list.
			if(channels.Count>0)DisplayChannels=[.. channels];

			// When custom PIDs are not allowed, the stored OBD data is not read at all, and
			// whatever CustomObdiiStoringClass already holds is kept.
			if (!OemFeatures.AllowCustomObdPids)
			{
					return;
			}
			CustomObdiiStoringClass.LoadFromXml(channelOptionsNode, loadedXmlFileSource.GetValueOrDefault());
		}

		/// <summary>Gets the unit system used to convert digital values to physical system for use in the analysis of specified channel in either the time or frequency domain.</summary>
		/// <remarks>
		/// Sound pressure units for microphones, acceleration units otherwise.
		/// </remarks>
		/// <param name="channelIndex">Specifies the channel.</param>
		/// <param name="forTimeDomain">Set as true to use the time domain.</param>
		/// <returns>The unit system.</returns>
		public SIUnitBase GetConversionUnits(ScopeChannelIndex channelIndex,bool forTimeDomain=false)
		{
			NvhChannelsConfigurationBehaviour configurationBehaviour=ChannelsConfiguration.ConfigurationBehaviour;
			var channels=configurationBehaviour.GetChannelsConfigurationThatIsActive();
			// The index must lie within the active channel list. The box for that channel decides
			// between pressure and acceleration units.
			ChannelTagNumber channelTagNumber=channels[(int)channelIndex].GetNumber();
			int box=configurationBehaviour.GetNvhInterfaceBoxIndex(channelTagNumber);
			bool isAudio=NvhHardwareConfiguration.NvhBoxConfigurations[box].Sensor.IsMicrophone;
			if (isAudio)
			{
				// Microphones use plain pressure in the time domain and weighted decibels in the
				// frequency domain.
				return forTimeDomain?BrivaVik.Units.StaticUnits.Pressure:GetSoundPressureUnit(AdvancedOptions.SplWeighting);
			}
			return GetAccelerationUnit(AdvancedOptions.AccelerationUnitType,forTimeDomain);
		}

		/// <summary>Get all the <see cref="DeviceSetUpParameters"/> including sampling information and range for each of the individual channels.</summary>
		/// <param name="converter">Specifies the device.</param>
		/// <returns>The <see cref="DeviceSetUpParameters"/> for the current configuration.</returns>
		public DeviceConfig.DeviceSetUpParameters? GetDeviceSetUpParameters(IConverter converter)
		{
			// A null converter yields null rather than throwing.
			if (converter is null)
			{
				return null;
			}
			// The sample rate is already capped by the slowest sensor.
			DeviceConfig.DeviceSetUpParameters deviceParameters=new(SampleRate, CaptureMode.Block);

			// We need to add the strobe channel even though the ChannelsConfiguration.GetPhysicalChannelTags does not include it
			var strobe=ChannelsConfiguration.GetStrobeChannelChannelIndex();

			// A negative index means there is no strobe channel. The strobe is added with the tach
			// input range, without IEPE.
			if (strobe >= 0)
			{
				deviceParameters.AddChannel(new TachInputChannel(converter).InputRange, strobe, false, true);
			}
			var channelExistsValidator=new ChannelExistsValidator(this);
			ChannelTag[] physicalChannelTags=ChannelsConfiguration.ConfigurationBehaviour.GetPhysicalChannelTags(channelExistsValidator);
			for (int i=0; i < physicalChannelTags.Length; i++)
			{
				ChannelTag physicalChannelTag=physicalChannelTags[i];
				var nvhInterfaceBoxIndex=ChannelsConfiguration.ConfigurationBehaviour.GetNvhInterfaceBoxIndex(physicalChannelTag.Number);
				NvhBoxConfiguration nvhBoxConfiguration=NvhHardwareConfiguration.NvhBoxConfigurations[nvhInterfaceBoxIndex];
				NumericRange<double> inputRange=nvhBoxConfiguration.VoltageRange.Range;
				ScopeChannelIndex channelIndex=ChannelsConfiguration.GetChannelIndexFromChannelTag(physicalChannelTag);
				// Tags that map to no scope channel are skipped, so the result can hold fewer
				// channels than there are physical tags.
				if (channelIndex < 0)
				{
					continue;
				}

				deviceParameters.AddChannel(inputRange, channelIndex, nvhBoxConfiguration.Sensor.IsIepe, false);
			}
			return deviceParameters;
		}

		/// <summary>Adds a display mode change listener.</summary>
		/// <param name="displayModeChangedDelegate">Specifies the display mode changed delegate.</param>
		public void AddDisplayModeListener(System.Action<DisplayMode> displayModeChangedDelegate)
		{
			// The new listener is called at once with the current mode, so it starts in sync. The
			// function generator and configuration listeners behave the same way.
			NotifyDisplayModeChanged+=displayModeChangedDelegate;
			displayModeChangedDelegate(CurrentDisplayMode);
		}

		/// <summary>Removes the display mode change listener.</summary>
		/// <param name="displayModeChangedDelegate">Specifies the display mode changed delegate.</param>
		public void RemoveDisplayModeListener(System.Action<DisplayMode> displayModeChangedDelegate)
		{
			NotifyDisplayModeChanged-=displayModeChangedDelegate;
		}

		public void AddFunctionGeneratorListener(System.Action<FunctionGeneratorState> functionGeneratorAction)
		{
			FunctionGeneratorStateChanged+=functionGeneratorAction;
			functionGeneratorAction.Invoke(FunctionGeneratorState);
		}

		public void RemoveFunctionGeneratorListener(System.Action<FunctionGeneratorState> functionGeneratorAction)
		{
			FunctionGeneratorStateChanged-=functionGeneratorAction;
		}

		public NvhFileVersion CreateNvhFileVersion(Version version)
		{
			return new NvhFileVersion(version, OemFeatures);
		}
		public void SetDefaultConfiguration()
		{
			// A default setup is applied only when a converter is attached and no box
			// configurations exist yet.
			if (Converter is not null && NvhHardwareConfiguration.NvhBoxConfigurations.Count == 0)
			{
				NvhHardwareConfiguration.SensorSetup=OemFeatures.DefaultSensorSetup;
				
			}
		}

		/// <summary>Adds the graphs horizontal range change listener.</summary>
		/// <param name="horizontalGraphRangeChangeDelegate">Specifies the horizontal graph range change delegate.</param>
		public void AddHorizontalGraphRangeChangeListener(System.Action<NumericRange<double>> horizontalGraphRangeChangeDelegate)
		{
			// Unlike the other Add methods, this one does not call the listener straight away. It
			// receives a range only on the next ResetHorizontalGraphRange.
			NotifyHorizontalGraphRangeChanged+=horizontalGraphRangeChangeDelegate;
		}

		/// <summary>Removes the graphs horizontal range change listener.</summary>
		/// <param name="horizontalGraphRangeChangeDelegate">Specifies the horizontal graph range change delegate.</param>
		public void RemoveHorizontalGraphRangeChangeListener(System.Action<NumericRange<double>> horizontalGraphRangeChangeDelegate)
		{
			NotifyHorizontalGraphRangeChanged-=horizontalGraphRangeChangeDelegate;
		}

		/// <summary>Adds the configuration changed listener.</summary>
		/// <param name="configurationDelegate">Specifies the configuration delegate.</param>
		public void AddConfigurationListener(System.Action configurationDelegate)
		{
			NotifyConfigurationChanged+=configurationDelegate;
			configurationDelegate();
		}

		/// <summary>Removes the configuration changed listener.</summary>
		/// <param name="configurationChangedDelegate">Specifies the configuration changed delegate.</param>
		public void RemoveConfigurationListener(System.Action configurationChangedDelegate)
		{
			NotifyConfigurationChanged-=configurationChangedDelegate;
		}

		/// <summary>
		/// An override that does not call the base method stops FunctionGeneratorStateChanged from
		/// being raised.
		/// </summary>
		protected virtual void OnNotifyFunctionGeneratorEnabledChanged(FunctionGeneratorState state)
		{
			FunctionGeneratorStateChanged?.Invoke(state);
		}

		/// <summary>
		/// This callback runs when the hardware configuration changes. The steps run in order so
		/// that NotifyConfigurationChanged fires last, after the display mode, graph range and
		/// display channels have all been updated. The mode becomes VectorSum if any box is in
		/// ThreeAxis or BncPlusMainChannel mode, and SingleAxis otherwise.
		/// </summary>
		private void PublishAllChannelInformation()
		{
			// Reset everthing to default settings
			CurrentDisplayMode=NvhHardwareConfiguration.NvhBoxConfigurations.Any(static a=>a.NvhBoxMode is NvhBoxMode.ThreeAxis or NvhBoxMode.BncPlusMainChannel)?DisplayMode.VectorSum:DisplayMode.SingleAxis;
			ResetHorizontalGraphRange();
			ResetDisplayChannels();

			NotifyConfigurationChanged?.Invoke();
		}
	}
}
