/*
 * Partial class for a PS4000A device driver wrapper that holds its driver version constants,
 * per-instance capture and channel state, and static connection and removal events shared by every
 * instance. Properties report state and capture mode and raise notifications only when a value
 * changes. Driver calls for the NVH licence and probe LEDs run under DriverLock. CheckDriverStatus
 * turns three driver status codes into exceptions and returns every other code unchanged.
 */
using System;
using System.Collections.Generic;
using Velbebex.Common;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.Adc;
using Velbebex.Common.Dal.Adc.Handles;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.Dal.Management;
using Velbebex.Common.DalDefinitions;
using static Velbebex.Common.DalDefinitions.Definitions;
using Velbebex.Devices.Triggers;
using Velbebex.Interfaces.DalDefinitions;

namespace Velbebex.Devices;

public sealed partial class PS4000A : BaseDevice, IVelbebexDevice, IProbeInteractionDevice
{
	private const string DeviceName = "ps4000a";

	/// <summary>
	/// The constructor refuses to build the device when InstalledVersion compares lower than
	/// RequiredVersion.
	/// </summary>
	private static readonly Version RequiredVersion = new(2, 2, 8, 0);
	private static readonly Version InstalledVersion = new(3, 5, 5, 0);

	private const string LibraryFileName = "ps4000a.dll";

	/// <summary>
	/// Static, so one notifier is shared by all PS4000A instances.
	/// </summary>
	private static VelbebexEvent? SharedNotifier;
	
	private readonly float ScalingFactor;
	private readonly uint BufferLength;
	private readonly ushort MinValueCode;

	private readonly ushort MaxValueCode = 1;
	private CaptureMode captureMode = CaptureMode.Block;

	private readonly BlockReadyCallback ReadCallbacks;
	private readonly ChannelSetupCallback CompletionCallbacks;
	
	private VelbebexDeviceInformation? deviceInformation;
	private VelbebexDeviceCapabilities? deviceCapabilities;
	
	private PS4000AChannel[]? channels;
	private AutoTriggerSettings? autoTrigger;
	private PS4000ATimeBase? timeBase;

	/// <summary>
	/// Volatile so that reads from any thread see the latest write to this flag.
	/// </summary>
	private volatile bool isCapturing;
	private int deviceIndex;
	private string deviceSerial = VelbebexEnumParser<PS4000ADataMode>.GetNameByIndex((int)PS4000ADataMode.Raw);

	private ChannelBuffer<PinnedArray<short>>[]? pinnedBuffers;
	private ChannelBuffer<short[]>[]? channelBuffers;
	
	private bool dataReady;
	
	private DeviceProbeModel probeModel;
	private IDeviceProbeStatus[]? probeStatuses;
	private IDisposable? probeSubscription;
	private bool isDisposed;
	
	/// <summary>
	/// Static backing delegates: a handler added through any instance, or through the type, is seen
	/// by all instances.
	/// </summary>
	private static EventHandler? connectionHandler;
	private static EventHandler? removalHandler;

	/// <summary>
	/// OnConnection Event
	/// </summary>
	public static event EventHandler? OnConnection
	{
		add => connectionHandler = (EventHandler?)Delegate.Combine(connectionHandler, value);
		remove => connectionHandler = (EventHandler?)Delegate.Remove(connectionHandler, value);
	}
	
	/// <summary>
	/// OnRemoval Event
	/// </summary>
	public static event EventHandler? OnRemoval
	{
		add => removalHandler = (EventHandler?)Delegate.Combine(removalHandler, value);
		remove => removalHandler = (EventHandler?)Delegate.Remove(removalHandler, value);
	}

	/// <summary>
	/// Per-instance backing delegate for CaptureModeChanged, kept with explicit add and remove
	/// accessors.
	/// </summary>
	private EventHandler? captureModeHandler;
	public event EventHandler? CaptureModeChanged
	{
		add => captureModeHandler = (EventHandler?)Delegate.Combine(captureModeHandler, value);
		remove => captureModeHandler = (EventHandler?)Delegate.Remove(captureModeHandler, value);
	}

	/// <summary>
	/// DriverFilename
	/// </summary>
	public static string DriverFilename => GetDriverFileName();
	
	/// <summary>
	/// Current device variant
	/// </summary>
	public DeviceVariant Variant => ResolveVariant(QueryDriverInfo());

	/// <summary>
	/// Create the device driver version object
	/// </summary>
	public PS4000A()
	{
		if (InstalledVersion is null)
			throw new ConverterDriverErrorException("Skipping PS4000A driver version check. Assume the driver is ok." + GetDriverFileName());
		
		if (InstalledVersion < RequiredVersion)
		{
			throw new ConverterDriverVersionException("Driver " + GetDriverFileName() + " version " +
				InstalledVersion + " too old, permissable version " + RequiredVersion);
		}

		ReadCallbacks = new BlockReadyCallback(HandleBlockReady);
		CompletionCallbacks = new ChannelSetupCallback(CopyStreamingData);

		// Each new instance adds its own HandlePing to the static removal list, so every
		// constructed device is notified on removal.
		OnRemoval += HandlePing;
	}

	~PS4000A() => Dispose();

	public override DeviceStates State
	{
		get
		{
			ApplyPendingStop();
			return _state;
		}

		protected set
		{
			// An assignment of the current value returns here, so RaiseStateEvent fires only on a
			// real change.
			if (_state == value)
				return;
			
			_state = value;
			RaiseStateEvent(value);
		}
	}

	/// <summary>
	/// Data availability
	/// </summary>
	public override bool IsDataAvailable
	{
		get
		{
			// In streaming mode, Capturing or Running counts as data available whatever
			// isCapturing holds. In every other case the flag decides.
			if (captureMode == CaptureMode.Streaming && (_state == DeviceStates.Capturing || _state == DeviceStates.Running))
				return true;

			return isCapturing;
		}
	}

	/// <summary>
	/// The driver version string as returned by the connection driver. Should match the DLL version info
	/// </summary>
	public override Version? DriverVersion
	{
		get
		{
			// Version is read under DriverLock so it does not interleave with driver calls made
			// under the same lock.
			lock (DriverLock)
			{
				return Version;
			}
		}
	}

	/// <summary>
	/// Information interface
	/// </summary>
	public override VelbebexDeviceInformation? Information => deviceInformation;

	/// <summary>
	/// Channel collection
	/// </summary>
	public override IReadOnlyList<IChannel>? Channel => channels!.AsReadOnly();

	/// <summary>
	/// Trigger object
	/// </summary>
	public override ITrigger? Trigger => autoTrigger;

	/// <summary>
	/// TimeBase Interface
	/// </summary>
	public override ITimeBase? TimeBase => timeBase;

	/// <summary>
	/// Capture mode for block data collection
	/// <para> Snapshot mode and rapid block mode are switched automatically </para>
	/// </summary>
	public override CaptureMode CaptureMode
	{
		get => captureMode;

		set
		{
			// Setting the same mode is ignored. A real change stores the mode and then calls
			// RaiseDataReady.
			if (captureMode == value)
				return;
			
			captureMode = value;
			RaiseDataReady();
		}
	}
	
	private PhysicalChannelMap? channelMapCache;
	public PhysicalChannelMap ChannelMap
	{
		get
		{
			// The map is looked up once from the manager using Variant and then reused. This
			// avoids repeating the driver query that Variant makes on each read.
			if (channelMapCache is null)
			{
				var deviceInfo = Velbebex.Common.Dal.Management.Manager.GetDeviceInfo(Variant);
				channelMapCache = deviceInfo.ChannelMap;
			}

			return channelMapCache;
		}
	}

	/// <summary>
	/// Gets or Sets the NVH status
	/// <para> Enable - Allows the user to enable the NVH feature if available </para>
	/// </summary>
	public override bool NvhEnabled
	{
		get
		{
			lock (DriverLock)
			{
				// The licence counts as enabled only when the driver call returns exactly 0.
				return DriverApi.ApplyFixEx(Handle, PS4000ALicense.NvhLicenseNameBuffer,
					PS4000ALicense.NvhLicenseNameBufferLength) == 0U;
			}
		}
		set
		{
			lock (DriverLock)
			{
				// Only false reaches the driver. Assigning true makes no driver call and raises no
				// notification.
				if (!value)
				{ // External update sets license to Disabled
					DriverApi.ApplyFixEx(Handle, PS4000ALicense.NvhLicenseNameBuffer,
						PS4000ALicense.NvhLicenseBufferDisable);
				}
			}

			// Raised after the lock is released, so handlers run without holding DriverLock.
			if (!value) // Notification
				OnLicenseStateChanged(this, EventArgs.Empty);
		}
	}
	
	/// <summary>
	/// Get the number of the first two channels which are enabled
	/// </summary>
	private int CountActiveChannels()
	{
		// Only channels 0 and 1 are checked, so the result is 0 to 2. For example, A enabled and B
		// disabled gives 1. The channels array must be set and hold at least two entries.
		var count = 0;
		
		if (channels![0].Enabled)
			count++;

		if (channels![1].Enabled)
			count++;

		return count;
	}
	
	private DeviceHandle GetDeviceHandle() => deviceHandle;
	private readonly DeviceHandle deviceHandle = new PS4000ADeviceHandle();

	/// <summary>
	/// Create a channel
	/// </summary>
	/// <param name="device">IConverter interface object</param>
	/// <param name="index">Index of channel</param>
	/// <param name="analogueOffset">Offset in Volts for this channel</param>
	public static PS4000AChannel CreateChannel(IConverter device, int index, float analogueOffset)
	{
		// The channel name is a letter offset from 'A' by the index: index 0 gives "A" and index 2
		// gives "C".
		return new PS4000AChannel(device, index, $"{(char)('A' + index)}", analogueOffset);
	}

	public static void ApplyFix(int fixNo, short value)
	{
		DriverApi.ApplyFix3(fixNo, value);
	}

	public StandardDriverStatusCode CheckDriverStatus(StandardDriverStatusCode error)
	{
		switch (error)
		{
			case StandardDriverStatusCode.PS4000A_DEVICE_NOT_FOUND:
				// The device is closed before the exception is thrown.
				Close();
				throw new ConverterNotFoundException();

			case StandardDriverStatusCode.PS4000A_INVALID_PARAMETER:
				throw new ConverterDriverErrorException(error.ToString());
			
			case StandardDriverStatusCode.PS4000A_NEW_FW_REQUIRED:
				// Setting State raises the state event before the disconnect exception leaves the
				// method.
				State = DeviceStates.FirmwareUpgrade;
				throw new ConverterDisconnectedException();
		}

		// Any other code, including other failures, is handed back to the caller to handle.
		return error;
	}

	#region IProbeInteractionDevice Implementation

	public StandardDriverStatusCode SetProbeInteractionCallback(ProbeInteractions callback)
	{
		lock (DriverLock)
		{
			using var __ = new FunctionLog("SetProbeInteractionCallback");

			// The LED colours are registered first and their status is discarded. The nested lock
			// on DriverLock is allowed because C# lock is re-entrant on the same thread.
			RegisterProbeLedColour();

			return DriverApi.SetProbeInteractionCallback(Handle, callback);
		}
	}

	public StandardDriverStatusCode RegisterProbeLedColour()
	{
		lock (DriverLock)
		{
			using var __ = new FunctionLog("RegisterProbeLedColour");

			var statusCode = StandardDriverStatusCode.VELBEBEX_OK;
			// PiBow and Comet variants use the 3P2D LED configuration, and all other variants use
			// 4P3D.
			var ledControl =
				new PS4000AProbeLeds(Variant.IsPiBow() || Variant.IsComet() ? (int)ProbeLedColourConfig.Config3P2D : (int)ProbeLedColourConfig.Config4P3D);

			var supportedProbes = ledControl.ProbesSupported();
			// This local hides the channels field and holds the probe channels that come from
			// ChannelMap.
			var channels = ledControl.ProbeChannels(ChannelMap);

			foreach (var probe in supportedProbes)
			{
				var setProbeColour = new List<ProbeLedColour>();

				// The colour list for one probe joins the LED entries for every probe channel and
				// is sent to the driver in a single call, together with its count.
				foreach (var channel in channels)
				{
					var probeColours = BuildProbeLeds(ledControl.GetProbeColours(probe), channel);
					setProbeColour.AddRange(probeColours);
				}

				statusCode = DriverApi.RegisterProbeLedColour(Handle, probe, setProbeColour.ToArray(),
					(ushort)setProbeColour.Count);

				// Registration stops at the first probe the driver rejects, and that status is
				// returned. With no supported probes the result stays VELBEBEX_OK.
				if (statusCode != StandardDriverStatusCode.VELBEBEX_OK)
					break;
			}

			return statusCode;
		}
	}

	public StandardDriverStatusCode SetProbeLedDefaults(bool enabled)
	{
		lock (DriverLock)
		{
			using var __ = new FunctionLog(nameof(SetProbeLedDefaults));

			// The bool is converted to the driver's BOOL type before the call.
			return DriverApi.SetProbeLedDefaults(Handle, (BOOL)enabled);
		}
	}

	#endregion
}
