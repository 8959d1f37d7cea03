/*
 * Turns engine speed and road speed from several sources into RpmCaptured and RoadSpeedCaptured
 * events. The sources are a square-wave tach channel, a fixed rpm, or a vehicle communication
 * interface (VCI) that reports OBD-II PIDs, J1939 messages or ISO 22900 data. The chosen API, VCI
 * descriptor and protocol are held together in one VciAndProtocol object, and changing any of them
 * disconnects first. ConnectVci then builds a VciCommunicationHandler from those choices plus OEM
 * feature flags and subscribes to its data events. Signal samples arrive through Update and VCI
 * data through the handler callbacks; both publish road speed through RaiseRoadSpeedCaptured,
 * which converts it to the display unit.
 */
using QuavoRix;
using QuavoRix.EventTypes;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.Iso22900;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.RP1210;
using Velbebex.Automotive.SignalMeasurements;
using Velbebex.Automotive.VehicleCommunicationInterfaceApi;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.FunctionLibraries;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received;
using Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received.PreferredVehicleSpeed;
using TorleLia.BrivaVik.Core.Units;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using MelnoZa.Common;
using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Interfaces;
using BrivaVik.Signals;
using BrivaVik.Units;
using AdvancedOptions = NoiseVibrationHarshness.Settings.AdvancedOptions;
using Unit = BrivaVik.Units.Unit;

namespace NoiseVibrationHarshness.Tach;

public class TachController : ITachController, IDisposable
{
	private const TachInputType DefaultTachInputType = TachInputType.OBDScan;

	private readonly VibrationSettings vibrationSettings;

	private readonly AdvancedOptions advancedOptions;

	private readonly J1939VehicleSpeedExtractor vehicleSpeedExtractor;

	private readonly IPowertrain powertrain;

	private readonly IVciFunctionLibrary functionLibrary;

	/// <summary>
	/// Shared selection handed to each new VciCommunicationHandler; the ApiDescriptor, descriptor
	/// and Protocol setters write into it after disconnecting.
	/// </summary>
	private readonly VciAndProtocol vciAndProtocol = new VciAndProtocol();

	private readonly IOemFeatures oemFeatures;

	/// <summary>
	/// Acronym of the J1939 message that last supplied road speed, so the log notes only a change
	/// of source message and not every message.
	/// </summary>
	private string lastVehicleSpeedMessageAcronym = string.Empty;

	/// <summary>
	/// Latest rpm from a VCI source; UpdateGear reads it, and the square-wave and static paths do
	/// not write it.
	/// </summary>
	private double currentRpm;

	/// <summary>
	/// Latest VCI-reported road speed, read by UpdateGear together with currentRpm.
	/// </summary>
	private VehicleSpeed currentRoadSpeed;

	/// <summary>
	/// Guards tachSignal, which Update writes and the TachometerInputType setter clears.
	/// </summary>
	private readonly Lock signalLock = new Lock();

	/// <summary>
	/// Rolling buffer of square-wave samples; Update measures its frequency, and it is rebuilt
	/// whenever the sample spacing changes.
	/// </summary>
	private Signal tachSignal;

	/// <summary>
	/// Captured from the thread that constructs the controller; OnVciDeviceLostConnection marshals
	/// back onto it.
	/// </summary>
	private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

	private readonly ObservableCollection<IVehicleCommunicationInterfaceApiDescriptor> apiDescriptors = new ObservableCollection<IVehicleCommunicationInterfaceApiDescriptor>();

	private readonly ObservableCollection<IVehicleCommunicationInterfaceDescriptor> vciDescriptors = new ObservableCollection<IVehicleCommunicationInterfaceDescriptor>();

	private int currentGear;

	private IVehicleCommunicationInterfaceApiDescriptor apiDescriptor;

	private bool useVehicleTypeSelection;

	private VehicleType vehicleType;

	private Guid? pduVehicleId;

	private VciConnectedState vciConnectedState;

	private VciCommunicationHandler vciCommunicationHandler;

	private TachInputType tachometerInputType = TachInputType.StaticRpm;

	private RoadSpeedCalculator roadSpeedCalculator;

	private double pulsesPerRevolution;

	private double staticRpm;

	private ScopeChannelIndex squareWaveChannelIndex;

	public Dispatcher Dispatcher => dispatcher;

	public ObservableCollection<IVehicleCommunicationInterfaceApiDescriptor> VehicleCommunicationInterfaceApiDescriptors => apiDescriptors;

	public ObservableCollection<IVehicleCommunicationInterfaceDescriptor> VehicleCommunicationInterfaceDescriptors => vciDescriptors;

	/// <summary>
	/// Gear used to derive road speed from rpm; 0 is within range and is what OnPowertrainChanged
	/// resets to.
	/// </summary>
	public int CurrentGear
	{
		get
		{
			return currentGear;
		}
		set
		{
			// Values below 0 or above the transmission's gear count are dropped without any event,
			// as is an unchanged value.
			if (currentGear != value && value >= 0 && value <= powertrain.Transmission.GearCount)
			{
				currentGear = value;
				GearChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public string Protocol
	{
		get
		{
			return vciAndProtocol.Protocol;
		}
		set
		{
			// Disconnecting before the protocol changes keeps an open session from running under
			// one protocol while the setting names another.
			if (vciAndProtocol.Protocol != value)
			{
				DisconnectVci();
				vciAndProtocol.Protocol = value;
				ProtocolChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Replacing the API disposes the previous API object, creates one from the new descriptor and
	/// repopulates the VCI list. It then selects the first VCI, which may in turn change Protocol.
	/// ApiChanged is therefore raised after the descriptor and protocol events.
	/// </summary>
	public IVehicleCommunicationInterfaceApiDescriptor ApiDescriptor
	{
		get
		{
			return apiDescriptor;
		}
		set
		{
			if (apiDescriptor == value)
			{
				return;
			}
			DisconnectVci();
			apiDescriptor = value;
			IDisposable disposable = vciAndProtocol.Api as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
			vciAndProtocol.Api = ((value != null) ? value.CreateApi(functionLibrary) : null);
			VehicleCommunicationInterfaceDescriptors.Clear();
			if (vciAndProtocol.Api != null && vciAndProtocol.Api.VciDescriptors.Any())
			{
				VehicleCommunicationInterfaceDescriptors.AddRange(vciAndProtocol.Api.VciDescriptors);
				VehicleCommunicationInterfaceDescriptor = VehicleCommunicationInterfaceDescriptors.First();
			}
			else
			{
				VehicleCommunicationInterfaceDescriptor = null;
			}
			ApiChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// If the new VCI cannot use the current protocol, the protocol switches to the VCI's first
	/// selectable one. For example, a VCI offering only "A" and "B" while Protocol is "C" ends up
	/// on "A".
	/// </summary>
	public IVehicleCommunicationInterfaceDescriptor VehicleCommunicationInterfaceDescriptor
	{
		get
		{
			return vciAndProtocol.VehicleCommunicationInterfaceDescriptor;
		}
		set
		{
			if (vciAndProtocol.VehicleCommunicationInterfaceDescriptor == value)
			{
				return;
			}
			DisconnectVci();
			vciAndProtocol.VehicleCommunicationInterfaceDescriptor = value;
			VehicleCommunicationInterfaceDescriptorChanged?.Invoke(this, EventArgs.Empty);
			if (value != null && value.SelectableProtocols.Any() && !value.SelectableProtocols.Contains(Protocol))
			{
				Protocol = value.SelectableProtocols.First();
			}
		}
	}

	public TachInputType TachometerInputType
	{
		get
		{
			return tachometerInputType;
		}
		// Switching input type saves it to vibrationSettings and publishes a starting rpm:
		// StaticRpm for StaticRpm input, otherwise 0. It also empties the square-wave buffer and
		// discards the current VCI handler, so ConnectVci has to be called to start VCI traffic
		// again.
		set
		{
			if (value == tachometerInputType)
			{
				return;
			}
			tachometerInputType = value;
			Tracer.WriteInfo($"Tach Input Type set to {(int)value}", value.ToString());
			vibrationSettings.TachInputType = value;
			TachInputChanged?.Invoke(this, EventArgs.Empty);
			double rpm = ((value != TachInputType.StaticRpm) ? 0.0 : StaticRpm);
			RpmCaptured?.Invoke(this, new ValueCapturedEventArgs<double>(rpm));
			using (signalLock.EnterScope())
			{
				tachSignal = null;
			}
			VciCommunicationHandler?.Dispose();
			VciCommunicationHandler = null;
		}
	}

	public bool UseVehicleTypeSelection
	{
		get
		{
			return useVehicleTypeSelection;
		}
		set
		{
			if (useVehicleTypeSelection != value)
			{
				useVehicleTypeSelection = value;
				UseVehicleTypeSelectionChanged?.Invoke(this, EventArgs.Empty);
				// Turning vehicle-type selection off clears both the type and the PDU vehicle id,
				// so a later connection is made without a vehicle-specific setup.
				if (!value)
				{
					VehicleType = null;
					PduVehicleId = null;
				}
			}
		}
	}

	public VehicleType VehicleType
	{
		get
		{
			return vehicleType;
		}
		set
		{
			if (vehicleType != value)
			{
				vehicleType = value;
				VehicleTypeChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public Guid? PduVehicleId
	{
		get
		{
			return pduVehicleId;
		}
		set
		{
			pduVehicleId = value;
		}
	}

	public VciConnectedState VciConnectedState
	{
		get
		{
			return vciConnectedState;
		}
		private set
		{
			if (vciConnectedState != value)
			{
				vciConnectedState = value;
				VciConnectedStateChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public VciCommunicationHandler VciCommunicationHandler
	{
		get
		{
			return vciCommunicationHandler;
		}
		// Every assignment, including the null set during disposal, raises
		// VciCommunicationHandlerChanged so listeners can follow the current handler.
		private set
		{
			if (vciCommunicationHandler != value)
			{
				vciCommunicationHandler = value;
				VciCommunicationHandlerChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public RoadSpeedCalculator RoadSpeedCalculator
	{
		get
		{
			return roadSpeedCalculator;
		}
		set
		{
			roadSpeedCalculator = value;
		}
	}

	public string DeviceName => VciCommunicationHandler?.VciName ?? string.Empty;

	public double PulsesPerRevolution
	{
		get
		{
			return pulsesPerRevolution;
		}
		set
		{
			if (pulsesPerRevolution != value)
			{
				pulsesPerRevolution = value;
				PulsesPerRevolutionChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public double StaticRpm
	{
		get
		{
			return staticRpm;
		}
		set
		{
			if (staticRpm != value)
			{
				staticRpm = value;
				StaticRpmChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public ScopeChannelIndex SquareWaveChannelIndex
	{
		get
		{
			return squareWaveChannelIndex;
		}
		set
		{
			if (squareWaveChannelIndex != value)
			{
				squareWaveChannelIndex = value;
				SquareWaveChannelIndexChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public event EventHandler<ValueCapturedEventArgs<VehicleSpeed>> RoadSpeedCaptured;

	public event EventHandler<ValueCapturedEventArgs<double>> RpmCaptured;

	public event EventHandler ApiChanged;

	public event EventHandler GearChanged;

	public event EventHandler TachInputChanged;

	public event EventHandler VciConnectedStateChanged;

	public event EventHandler VciCommunicationHandlerChanged;

	public event EventHandler StaticRpmChanged;

	public event EventHandler PulsesPerRevolutionChanged;

	public event EventHandler SquareWaveChannelIndexChanged;

	public event EventHandler VehicleCommunicationInterfaceDescriptorChanged;

	public event EventHandler ProtocolChanged;

	public event EventHandler UseVehicleTypeSelectionChanged;

	public event EventHandler VehicleTypeChanged;

	public event EventHandler VehiclePduIdChanged;

	/// <summary>
	/// Builds the API list from the detector's APIs at construction time and listens for
	/// scan-interval and powertrain changes. An empty OEM list of preferred J1939 message types is
	/// passed to the speed extractor as null.
	/// </summary>
	public TachController(IPowertrain powertrain, VibrationSettings vibrationSettings, IVciFunctionLibrary functionLibrary, VciApiDetector vciDetector, AdvancedOptions advancedOptions, IOemFeatures oemFeatures)
	{
		this.powertrain = powertrain;
		this.vibrationSettings = vibrationSettings;
		this.advancedOptions = advancedOptions;
		this.oemFeatures = oemFeatures;
		IEnumerable<string> preferredMessageTypes = GetPreferredJ1939MessageTypes();
		apiDescriptors = new ObservableCollection<IVehicleCommunicationInterfaceApiDescriptor>(vciDetector.VehicleCommunicationInterfaceApis.ToList());
		this.functionLibrary = functionLibrary;
		this.advancedOptions.SettingChanged += OnAdvancedOptionsSettingChanged;
		vehicleSpeedExtractor = new J1939VehicleSpeedExtractor(preferredMessageTypes);
		this.powertrain.PowertrainChanged += OnPowertrainChanged;
	}

	/// <summary>
	/// Besides tearing down the handler, this publishes zero road speed and zero rpm so displays do
	/// not keep showing the last live values.
	/// </summary>
	public void DisconnectVci()
	{
		Tracer.WriteInfo("Start to disconnect from vci if it is active.");
		DisposeVciCommunicationHandler();
		VciConnectedState = VciConnectedState.NotConnected;
		SetRoadSpeedToZero();
		SetRpmToZero();
	}

	/// <summary>
	/// Any existing handler is always disposed first. If the input type does not use a VCI, the
	/// state is left as it was. Otherwise the state becomes Connecting, and a handler is created
	/// only when the GUI is not suppressed, a VCI is selected and a protocol is set. It moves to
	/// Connected later, in OnVciStateMachineStateChanged.
	/// </summary>
	public void ConnectVci()
	{
		Tracer.WriteInfo("Start to connect vci based on current settings if disconnected.");
		DisposeVciCommunicationHandler();
		if (!TachInputExtensionMethods.UsesVehicleCommunicationInterface(TachometerInputType))
		{
			return;
		}
		VciConnectedState = VciConnectedState.Connecting;
		Tracer.WriteInfo("Not connecting to Vci since we are not using it.");
		if (!ErrorMessageHandler.SuppressGraphicalUserInterface && VehicleCommunicationInterfaceDescriptor != null && !string.IsNullOrEmpty(Protocol))
		{
			CreateVciCommunicationHandler(vciAndProtocol, VehicleType, PduVehicleId);
		}
	}

	public void InvalidateSquareWaveChannelIndex()
	{
		SquareWaveChannelIndex = vibrationSettings.ChannelsConfiguration.ConfigurationBehaviour.GetSquareWaveTachChannelIndex();
	}

	/// <summary>
	/// Handles only signal-driven input types; the VCI-based types are driven by the handler
	/// callbacks and do nothing here. Square-wave and static rpm also yield a road speed for geared
	/// transmissions, whatever the CalculateRoadSpeed option says.
	/// </summary>
	public void Update(Signal optronicSignal)
	{
		switch (TachometerInputType)
		{
		case TachInputType.SquareWave:
		{
			// A missing signal or sample array publishes nothing, so the previous rpm stays
			// displayed.
			if (optronicSignal == null || optronicSignal.Data == null)
			{
				break;
			}
			double rpm;
			using (signalLock.EnterScope())
			{
				// A change in sample spacing makes the stored samples incompatible, so the buffer
				// is rebuilt from scratch.
				if (tachSignal != null && tachSignal.ScaleX != optronicSignal.ScaleX)
				{
					tachSignal = null;
				}
				if (tachSignal == null)
				{
					// The buffer spans an x-range of 20. With ScaleX 0.001 that is 20000 samples.
					int sampleCount = (int)(20.0 / optronicSignal.ScaleX);
					tachSignal = optronicSignal.CloneEmpty(sampleCount);
					tachSignal.Start = 0;
					tachSignal.Length = 0;
				}
				((Signal1)tachSignal).WriteC(optronicSignal.Data);
				((Signal1)tachSignal).UnwrapC();
				// A Y range narrower than 20 counts as no pulse train, giving 0 Hz.
				double frequency = ((tachSignal.RangeY.Length < 20) ? 0.0 : Velbebex.Automotive.SignalMeasurements.Frequency.Measurement(SignalF.Convert(tachSignal)));
				// Converts pulse frequency to revolutions per minute. For example, 50 pulses per
				// second with 2 pulses per revolution gives 60 × 50 / 2 = 1500 rpm.
				rpm = 60.0 * frequency / PulsesPerRevolution;
				// 0/0 yields NaN, for example with no frequency and PulsesPerRevolution 0, and it
				// is published as 0 rpm.
				if (double.IsNaN(rpm))
				{
					rpm = 0.0;
				}
				RpmCaptured?.Invoke(this, new ValueCapturedEventArgs<double>(rpm));
			}
			if (!IsGearless())
			{
				RaiseRoadSpeedCaptured(CalculateRoadSpeed(rpm));
			}
			break;
		}
		case TachInputType.StaticRpm:
		{
			RpmCaptured?.Invoke(this, new ValueCapturedEventArgs<double>(StaticRpm));
			if (!IsGearless())
			{
				RaiseRoadSpeedCaptured(CalculateRoadSpeed(StaticRpm));
			}
			break;
		}
		}
	}

	public void SetRoadSpeedUnits(UnitBase unitBase)
	{
		VciCommunicationHandler?.SetRoadSpeedUnits(unitBase);
	}

	public void SetRpmToZero()
	{
		RpmCaptured?.Invoke(this, new ValueCapturedEventArgs<double>(0.0));
	}

	public void SetRoadSpeedToZero()
	{
		RaiseRoadSpeedCaptured(new VehicleSpeed(0.0, GetRoadSpeedUnits()));
	}

	/// <summary>
	/// Uses the latest VCI rpm and road speed. The gear is kept unchanged when no calculator is set
	/// or when the calculator cannot resolve a gear.
	/// </summary>
	public void UpdateGear()
	{
		if (RoadSpeedCalculator != null && RoadSpeedCalculator.GearRatio(currentRpm, currentRoadSpeed, out var gear))
		{
			CurrentGear = gear;
		}
	}

	/// <summary>
	/// Only the rpm and vehicle-speed PID results are used; every other PID result is ignored.
	/// </summary>
	public void OnNewPidValueReceived(object sender, PidValueEventArgs e)
	{
		if (e.Request is ObdiiRpm obdiiRpm)
		{
			OnRpmReceived(obdiiRpm.Result);
		}
		else if (e.Request is ObdiiVehicleSpeed obdiiVehicleSpeed)
		{
			OnRoadSpeedReceived(obdiiVehicleSpeed.Result, obdiiVehicleSpeed.Units);
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// A missing RpmTachInputType reads as 0, and an integer that is not a defined enum value
	/// throws before any setting changes. The VehicleCommunicationInterface type is loaded as
	/// OBDScan. Missing StaticRpm defaults to 3400 and missing PulsesPerRevolution to 0.
	/// </summary>
	public void LoadFromXml(XmlNode channelOptionsNode)
	{
		int inputTypeValue = XmlDocumentTools.ReadElement<int>(channelOptionsNode, "RpmTachInputType", 0);
		if (!EnumTools.CastsToValidEnumValue<TachInputType>(inputTypeValue))
		{
			throw new System.IO.InvalidDataException("RpmTachInputType has a corrupt integer value.");
		}
		TachInputType tachInputType = (TachInputType)inputTypeValue;
		if (tachInputType == TachInputType.VehicleCommunicationInterface)
		{
			tachInputType = TachInputType.OBDScan;
		}
		double savedPulsesPerRevolution = XmlDocumentTools.ReadElement(channelOptionsNode, "PulsesPerRevolution", 0.0);
		double savedStaticRpm = XmlDocumentTools.ReadElement(channelOptionsNode, "StaticRpm", 3400);
		bool flag = false;
		try
		{
			TachometerInputType = tachInputType;
			StaticRpm = savedStaticRpm;
			PulsesPerRevolution = savedPulsesPerRevolution;
			flag = true;
		}
		catch (Exception e)
		{
			Tracer.WriteException(e, true);
		}
		// If any setter threw, the input type falls back to OBDScan. StaticRpm may already hold
		// the loaded value at that point.
		if (!flag)
		{
			TachometerInputType = TachInputType.OBDScan;
		}
	}

	/// <summary>
	/// Writes the three elements LoadFromXml reads, with the input type stored as its integer
	/// value.
	/// </summary>
	public void SaveXml(XmlWriter writer)
	{
		XmlDocumentTools.WriteElement(writer, "RpmTachInputType", (int)TachometerInputType);
		XmlDocumentTools.WriteElement(writer, "StaticRpm", StaticRpm);
		XmlDocumentTools.WriteElement(writer, "PulsesPerRevolution", PulsesPerRevolution);
	}

	/// <summary>
	/// Detaches from the powertrain, stops and releases the VCI handler, then disposes the API
	/// object if it supports disposal.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			Tracer.WriteInfo("TachController.Dispose");
			IPowertrain iPowertrain = powertrain;
			if (iPowertrain != null)
			{
				iPowertrain.PowertrainChanged -= OnPowertrainChanged;
			}
			DisposeVciCommunicationHandler();
			IDisposable disposable = vciAndProtocol.Api as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}

	/// <summary>
	/// Reads the user's road-speed unit option and uses its base unit, or kph when the option holds
	/// no unit.
	/// </summary>
	private static UnitBase GetRoadSpeedUnits()
	{
		Unit unit = (Unit)SimpleIoC.Current.Resolve<ICommonOptions>().Option("RoadSpeedUnit").Value;
		if (unit == null)
		{
			return RoadSpeedUnits.Kph;
		}
		return unit.Base;
	}

	/// <summary>
	/// Only CVT and hybrid transmissions count as gearless; every other gear type returns false.
	/// </summary>
	private bool IsGearless()
	{
		bool result = false;
		switch (powertrain.Transmission.GearType)
		{
		case TransmissionGearType.CVT:
		case TransmissionGearType.Hybrid:
			result = true;
			break;
		}
		return result;
	}

	/// <summary>
	/// True only when the option asks for calculated speed and the transmission has gears. In that
	/// case OnRpmReceived derives speed from rpm, and OnRoadSpeedReceived ignores speed reported by
	/// the vehicle.
	/// </summary>
	private bool ShouldCalculateRoadSpeed()
	{
		if (advancedOptions.CalculateRoadSpeed)
		{
			return !IsGearless();
		}
		return false;
	}

	/// <summary>
	/// Converts only between kph and mph, and only when the display option names the other unit.
	/// For example, 100 kph shown in mph becomes about 62.14. Any other combination is returned
	/// unchanged.
	/// </summary>
	private static VehicleSpeed ConvertToDisplayUnits(VehicleSpeed speed)
	{
		object value = SimpleIoC.Current.Resolve<ICommonOptions>().Option(MelnoZa.Common.Options.OptionConstants.MeasuredValues.RoadSpeedUnit).Value;
		bool displayInMph = value is RoadSpeedMph;
		bool displayInKph = value is RoadSpeedKph;
		if (speed.UnitsAreKilometersPerHour && displayInMph)
		{
			speed = speed.AsMilesPerHour;
		}
		if (speed.UnitsAreMilesPerHour && displayInKph)
		{
			speed = speed.AsKilometersPerHour;
		}
		return speed;
	}

	/// <summary>
	/// Writes one enabled or disabled trace line for each capture flag passed in by
	/// CreateVciCommunicationHandler.
	/// </summary>
	private static void LogVinCaptureSettings(bool obdiiEnabled, bool udsOnCanEnabled, bool j1939Enabled, bool udsPinEnabled, bool kwp2000Enabled)
	{
		if (obdiiEnabled)
		{
			Tracer.WriteInfo("Obdii: Enabled");
		}
		else
		{
			Tracer.WriteInfo("Obdii: Disabled");
		}
		if (udsOnCanEnabled)
		{
			Tracer.WriteInfo("Wwh-Obdii: Enabled");
		}
		else
		{
			Tracer.WriteInfo("Wwh-Obdii: Disabled");
		}
		if (j1939Enabled)
		{
			Tracer.WriteInfo("J1939: Enabled");
		}
		else
		{
			Tracer.WriteInfo("J1939: Disabled");
		}
		if (udsPinEnabled)
		{
			Tracer.WriteInfo("Uds: Enabled");
		}
		else
		{
			Tracer.WriteInfo("Uds: Disabled");
		}
		if (kwp2000Enabled)
		{
			Tracer.WriteInfo("Kwp2000: Enabled");
		}
		else
		{
			Tracer.WriteInfo("Kwp2000: Disabled");
		}
	}

	private IEnumerable<string> GetPreferredJ1939MessageTypes()
	{
		IEnumerable<string> j1939PreferredMessageTypes = oemFeatures.J1939PreferredMessageTypes;
		if (!j1939PreferredMessageTypes.Any())
		{
			j1939PreferredMessageTypes = null;
		}
		return j1939PreferredMessageTypes;
	}

	/// <summary>
	/// Engine controller message 1 supplies rpm. Any other message is offered to the extractor,
	/// which returns a speed only for its preferred message types, in mph or in the other unit
	/// depending on the user's setting.
	/// </summary>
	private void OnJ1939MessageReceived(object _, J1939MessageUpdateEventArgs e)
	{
		if (e.Message is ElectronicEngineController1Message electronicEngineController1Message)
		{
			OnRpmReceived(electronicEngineController1Message.Rpm);
			return;
		}
		UnitBase unitBase = GetRoadSpeedUnits();
		bool requestedInMph = unitBase.Name == RoadSpeedUnits.Mph.Name;
		float? vehicleSpeed = vehicleSpeedExtractor?.GetVehicleSpeedFromPreferredMessageType(e.Message, requestedInMph);
		if (vehicleSpeed.HasValue)
		{
			if (lastVehicleSpeedMessageAcronym != e.Message.Acronym)
			{
				Tracer.WriteVerbose("Vehicle Speed using " + e.Message.FullName + ".");
				lastVehicleSpeedMessageAcronym = e.Message.Acronym;
			}
			OnRoadSpeedReceived(vehicleSpeed.Value, unitBase);
		}
	}

	/// <summary>
	/// The enum's default value carries rpm. Road speed arrives in kph and is converted when the
	/// user wants mph, for example 100 becomes about 62.14. Every other data type is dropped.
	/// </summary>
	private void OnIso22900DataReceived(object _, Iso22900MessageUpdateEventArgs e)
	{
		Iso22900MessageUpdateEventArgs.DataType valueType = e.ValueType;
		if (valueType == default(Iso22900MessageUpdateEventArgs.DataType))
		{
			OnRpmReceived(e.Value);
			return;
		}
		if (valueType != Iso22900MessageUpdateEventArgs.DataType.RoadSpeed)
		{
			return;
		}
		UnitBase unitBase = GetRoadSpeedUnits();
		bool requestedInMph = unitBase.Name == RoadSpeedUnits.Mph.Name;
		double val = e.Value;
		if (requestedInMph)
		{
			val = new VehicleSpeed(val, RoadSpeedUnits.Kph).AsMilesPerHour.Value;
		}
		OnRoadSpeedReceived(val, unitBase);
	}

	/// <summary>
	/// Every road-speed notification goes through here, so listeners always receive the display
	/// unit.
	/// </summary>
	private void RaiseRoadSpeedCaptured(VehicleSpeed speed)
	{
		speed = ConvertToDisplayUnits(speed);
		RoadSpeedCaptured?.Invoke(this, new ValueCapturedEventArgs<VehicleSpeed>(speed));
	}

	/// <summary>
	/// A new powertrain makes the old gear meaningless, so the gear resets to 0 and road speed is
	/// published as zero.
	/// </summary>
	private void OnPowertrainChanged(object _, EventArgs __)
	{
		CurrentGear = 0;
		VehicleSpeed a = new VehicleSpeed(0.0, GetRoadSpeedUnits());
		RaiseRoadSpeedCaptured(a);
	}

	/// <summary>
	/// Uses the first configuration that exists: the watched config file's copy, then the OEM
	/// settings, then the built-in default. Because VIN capture needs at least one WWH-OBD
	/// configuration, the defaults are added when the list is empty. Handlers are attached before
	/// Enabled is set, so they are in place once the handler starts producing data.
	/// </summary>
	private void CreateVciCommunicationHandler(VciAndProtocol settings, VehicleType vehicleType, Guid? vehiclePduId)
	{
		bool enableObdVinCapture = oemFeatures.EnableObdVinCapture;
		bool enableWwhObdVinCapture = oemFeatures.EnableWwhObdVinCapture;
		bool enableJ1939VinCapture = oemFeatures.EnableJ1939VinCapture;
		OemType variant = oemFeatures.Variant;
		bool runningCnhiOemVersion = variant == OemType.CNH;
		bool enableUdsOnCanVinCapture = oemFeatures.EnableUdsOnCanVinCapture;
		bool enableKwp2000PinOnIso15765 = oemFeatures.EnableKwp2000PinOnIso15765;
		bool enableUdsPinOnCanCapture = oemFeatures.EnableUdsPinOnCanCapture;
		Tracer.WriteInfo($"Oem type {variant}");
		LogVinCaptureSettings(enableObdVinCapture, enableUdsOnCanVinCapture, enableJ1939VinCapture, enableUdsPinOnCanCapture, enableKwp2000PinOnIso15765);
		AdvancedConfiguration advancedConfiguration = ConfigFileWatcher.GetInstance().GetConfigurationCopy() ?? AdvancedDiagnosticsToolOemSettings.OemSettings ?? AdvancedConfiguration.GetDefaultNvhPlugInConfiguration();
		if (advancedConfiguration.WwhObdIso15765Configurations.Count == 0)
		{
			Tracer.WriteInfo("Adding default wwhobdOemSettings since vin capture requires at least 1 wwh-obd configuration, and there are none configured.");
			AdvancedConfiguration defaultNvhPlugInConfiguration = AdvancedConfiguration.GetDefaultNvhPlugInConfiguration();
			advancedConfiguration.WwhObdIso15765Configurations.AddRange(defaultNvhPlugInConfiguration.WwhObdIso15765Configurations);
		}
		Tracer.WriteInfo("Using ISO 15765 configurations for Tach:");
		foreach (Iso15765AdvancedConfiguration current in advancedConfiguration.Iso15765Configurations)
		{
			Tracer.WriteInfo($"\t{current.Name}: {current.AcceptedMessages.Count} acceptable messages.\n\t\tUse for electric vehicle: {current.UseForElectricVehicles}");
		}
		Tracer.WriteInfo("Using ISO 15765 WWH-OBD configurations for Tach:");
		foreach (WwhObdIso15765AdvancedConfiguration current2 in advancedConfiguration.WwhObdIso15765Configurations)
		{
			Tracer.WriteInfo($"\t- {current2.Name}\n\t\tUse for electric vehicle: {current2.UseForElectricVehicles}");
		}
		VciCommunicationHandlerConstructorArguments constructorArguments = new VciCommunicationHandlerConstructorArguments
		{
			CustomObdiiStoringClass = vibrationSettings.CustomObdiiStoringClass,
			RunningValvivelOemVersionOfApplication = runningCnhiOemVersion,
			AdvancedConfiguration = advancedConfiguration,
			ObdiiVinCaptureEnabled = enableObdVinCapture,
			WwhObdVinCaptureEnabled = enableWwhObdVinCapture,
			UdsOnCanVinCaptureEnabled = enableUdsOnCanVinCapture,
			J1939VinCaptureEnabled = enableJ1939VinCapture,
			UdsPinOnCanCaptureEnabled = enableUdsPinOnCanCapture,
			Kwp2000PinOnIso15765Enabled = enableKwp2000PinOnIso15765,
			UserSelectedVciAndProtocol = settings,
			VehicleType = vehicleType,
			VehiclePduId = vehiclePduId,
			ScanInterval = TimeSpan.FromMilliseconds(advancedOptions.VehicleScanInterval)
		};
		VciCommunicationHandler = new VciCommunicationHandler(constructorArguments);
		VciCommunicationHandler.SetRoadSpeedUnits(GetRoadSpeedUnits());
		VciCommunicationHandler.NewPidValueReceived += OnNewPidValueReceived;
		VciCommunicationHandler.J1939MessageReceived += OnJ1939MessageReceived;
		VciCommunicationHandler.Iso22900DataReceived += OnIso22900DataReceived;
		VciCommunicationHandler.VciStateMachineStateChanged += OnVciStateMachineStateChanged;
		VciCommunicationHandler.VciDeviceLostConnection += OnVciDeviceLostConnection;
		VciCommunicationHandler.Enabled = true;
	}

	/// <summary>
	/// Runs synchronously on the constructing thread's dispatcher, because the refresh disconnects
	/// and rebuilds the bound descriptor collection.
	/// </summary>
	private void OnVciDeviceLostConnection(object _, EventArgs __)
	{
		Dispatcher.Invoke(RefreshVciDescriptors);
	}

	/// <summary>
	/// Only moves the state up to Connected; dropping back to NotConnected happens in
	/// DisconnectVci.
	/// </summary>
	private void OnVciStateMachineStateChanged(object _, EventArgs __)
	{
		if (VciCommunicationHandler != null && VciCommunicationHandler.IsVehicleConnected())
		{
			VciConnectedState = VciConnectedState.Connected;
		}
	}

	/// <summary>
	/// Without a calculator the result is 0 mph. Otherwise the calculator's mph figure for the
	/// current gear is converted when the unit option is kph, for example 30 mph becomes about
	/// 48.28 kph.
	/// </summary>
	private VehicleSpeed CalculateRoadSpeed(double rpm)
	{
		VehicleSpeed result = default(VehicleSpeed);
		if (RoadSpeedCalculator == null)
		{
			return new VehicleSpeed(0.0, RoadSpeedUnits.Mph);
		}
		double value = RoadSpeedCalculator.CalculateRoadSpeedInMph(rpm, CurrentGear);
		result = new VehicleSpeed(value, RoadSpeedUnits.Mph);
		if (ExtensionMethods.AreKilometersPerHour(GetRoadSpeedUnits()))
		{
			result = result.AsKilometersPerHour;
		}
		return result;
	}

	/// <summary>
	/// Rpm is published on every sample, even when it is unchanged. Calculated road speed follows
	/// when ShouldCalculateRoadSpeed allows it.
	/// </summary>
	private void OnRpmReceived(double rpm)
	{
		if (currentRpm.CompareTo(rpm) != 0)
		{
			currentRpm = rpm;
		}
		RpmCaptured?.Invoke(this, new ValueCapturedEventArgs<double>(currentRpm));
		if (ShouldCalculateRoadSpeed())
		{
			RaiseRoadSpeedCaptured(CalculateRoadSpeed(currentRpm));
		}
	}

	/// <summary>
	/// Reported speed is used only when road speed is not being calculated from rpm. The speed is
	/// published first and stored only when its value differs from the previous one. The gear is
	/// then re-estimated for transmissions that have gears.
	/// </summary>
	private void OnRoadSpeedReceived(double speed, UnitBase unit)
	{
		if (!ShouldCalculateRoadSpeed())
		{
			VehicleSpeed vehicleSpeed = new VehicleSpeed(speed, unit);
			double previousSpeed = currentRoadSpeed.Value;
			RaiseRoadSpeedCaptured(vehicleSpeed);
			if (previousSpeed.CompareTo(speed) != 0)
			{
				currentRoadSpeed = vehicleSpeed;
			}
			if (!IsGearless())
			{
				UpdateGear();
			}
		}
	}

	/// <summary>
	/// Detaches this controller's handlers and disposes the VCI handler. Setting the property to
	/// null raises VciCommunicationHandlerChanged.
	/// </summary>
	private void DisposeVciCommunicationHandler()
	{
		if (VciCommunicationHandler != null)
		{
			Tracer.WriteInfo("Currently there is an active VciCommunicationHandler so dispose it.");
			VciCommunicationHandler.Iso22900DataReceived -= OnIso22900DataReceived;
			VciCommunicationHandler.VciStateMachineStateChanged -= OnVciStateMachineStateChanged;
			VciCommunicationHandler.Dispose();
			VciCommunicationHandler.J1939MessageReceived -= OnJ1939MessageReceived;
			VciCommunicationHandler.NewPidValueReceived -= OnNewPidValueReceived;
			VciCommunicationHandler.VciDeviceLostConnection -= OnVciDeviceLostConnection;
			VciCommunicationHandler = null;
		}
	}

	/// <summary>
	/// Applies a new scan interval to the running handler at once; other settings are ignored, and
	/// with no handler the interval is read again at the next connection.
	/// </summary>
	private void OnAdvancedOptionsSettingChanged(object sender, MelnoZa.Common.Settings.SettingChangedEventArgs e)
	{
		if (sender is AdvancedOptions options && e.SettingName == "VehicleScanInterval")
		{
			VciCommunicationHandler handler = VciCommunicationHandler;
			if (handler != null)
			{
				handler.ScanInterval = TimeSpan.FromMilliseconds(options.VehicleScanInterval);
			}
		}
	}

	/// <summary>
	/// Disconnects, then rebuilds the VCI list from the current API. The selected descriptor is
	/// left as it was.
	/// </summary>
	private void RefreshVciDescriptors()
	{
		DisconnectVci();
		VehicleCommunicationInterfaceDescriptors.Clear();
		if (vciAndProtocol.Api != null)
		{
			VehicleCommunicationInterfaceDescriptors.AddRange(vciAndProtocol.Api.VciDescriptors);
		}
	}
}
