/*
 * Drives a converter for propshaft balancing. Assigning Converter detaches any previous device,
 * checks the new one's licence, wires its events, creates three streaming buffers and starts
 * capture. In streaming mode a 31 ms Windows Forms timer polls GetData, passes the strobe, V and
 * optional X channels through the buffers and publishes the latest data. Otherwise each DataReady
 * event publishes the captured block directly and queues the next capture on the thread pool. A
 * probe-change event only sets a flag, and the next poll or data event reconfigures the converter;
 * all converter access shares syncRoot.
 */
using MelnoZa.Common.Capture;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using PropshaftBalancing.Config;
using PropshaftBalancing.Controls;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Threading;
using System.Windows.Forms;

using VelbebexAuto = Velbebex.Automotive;

namespace PropshaftBalancing.Device
{
	public partial class BalanceDeviceController : BaseDeviceController
	{
		private static int instanceCount = 0;
		private readonly Action<IConverter> setupConverter = null;
		private readonly Func<IConverter, bool> checkLicence = (Func<IConverter, bool>)null;
		private readonly object syncRoot = new object();
		/// <summary>
		/// A Windows Forms timer raises Tick through its creating thread's message loop; at 31 ms
		/// it fires about 32 times per second.
		/// </summary>
		private readonly System.Windows.Forms.Timer pollTimer = new System.Windows.Forms.Timer();
		private StreamedDataBuffer<Signal1> signalBuffer = null;
		private StreamedDataBuffer<Signal1> referenceBuffer = null;
		private StreamedDataBuffer<Signal1> auxiliaryBuffer = null;
		/// <summary>
		/// Set by the probe event and cleared by ReconfigureCapture or StopController.
		/// </summary>
		private bool probeStateChanged = false;
		/// <summary>
		/// Unlike the lock, which the holding thread can re-enter, this single-slot semaphore makes
		/// a nested or overlapping tick return at once.
		/// </summary>
		private readonly Semaphore pollSemaphore = new Semaphore(1, 1);
		private bool disposed = false;
		private IConverter converter = null;

		public BalanceDeviceController(Action<IConverter> setup, Func<IConverter, bool> licenceCheck)
		{
			setupConverter = setup;
			pollTimer.Interval = 31;
			checkLicence = licenceCheck;
		}

		~BalanceDeviceController()
		{
			Dispose(false);
		}

		public sealed override IConverter Converter
		{
			get
			{
				return converter;
			}
			set
			{
				// The old converter is stopped and unhooked before the swap, so its handlers can
				// no longer write into buffers that are about to be replaced.
				lock (syncRoot)
				{
					if (converter != null)
					{
						converter.StopCapture();
						converter.DataReady -= OnConverterDataReady;
						converter.Disconnected -= OnConverterDisconnected;
						pollTimer.Tick -= OnPollTimerTick;
						signalBuffer = null;
						referenceBuffer = null;
						auxiliaryBuffer = null;
					}
					converter = value;
					// The licence check runs only for a non-null value; if it fails, no handlers,
					// buffers or tick subscription are attached.
					if (converter != null && checkLicence(converter))
					{
						converter.DataReady += OnConverterDataReady;
						converter.Disconnected += OnConverterDisconnected;
						setupConverter(converter);
						// All three buffers are constructed with the converter's TimeBase.Count,
						// cast to int.
						signalBuffer = new StreamedDataBuffer<Signal1>((int)converter.TimeBase.Count);
						referenceBuffer = new StreamedDataBuffer<Signal1>((int)converter.TimeBase.Count);
						auxiliaryBuffer = new StreamedDataBuffer<Signal1>((int)converter.TimeBase.Count);
						pollTimer.Tick += OnPollTimerTick;
						OnConnected();
					}
					// This runs for every assignment, including null, where StartController does
					// nothing.
					StartController();
				}
			}
		}

		private bool HasConverter()
		{
			return Converter != null;
		}

		public override void StartController()
		{
			if (Converter != null)
			{
				try
				{
					signalBuffer?.Reset();
					referenceBuffer?.Reset();
					auxiliaryBuffer?.Reset();
					// Setup is reapplied before each start, not only when the converter is
					// assigned.
					setupConverter(Converter);
					Converter.IntelligentProbeStateChanged += OnIntelligentProbeStateChanged;
					Converter.StartCapture();
					// Only streaming mode is polled; other modes deliver data through
					// OnConverterDataReady.
					if (Converter.CaptureMode == CaptureMode.Streaming)
						pollTimer.Start();
				}
				catch (ConverterException e)
				{
					Velbebex.Common.Tracer.WriteException(e, true);
					// Closing goes to the thread pool, and CloseConverter takes syncRoot itself.
					ScheduleConverterClose();
				}
			}
		}

		public override void StopController()
		{
			// The timer is stopped even when the converter is not running, so no further poll
			// fires.
			pollTimer.Stop();
			if (Converter != null && Converter.State == DeviceStates.Running)
			{
				probeStateChanged = false;
				Converter.IntelligentProbeStateChanged -= OnIntelligentProbeStateChanged;
				Converter.StopCapture();
			}
		}

		public override void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls, and a finalizer run after one, do nothing.
			if (disposed)
				return;
			disposed = true;
			StopController();
			Interlocked.Decrement(ref instanceCount);
			if (disposing)
			{
				// Going through the setter stops capture and unhooks the converter's events.
				Converter = null;
				pollTimer.Dispose();
				pollSemaphore.Dispose();
			}
		}

		private void OnConverterDisconnected(object e, EventArgs r)
		{
			OnDisconnected();
		}

		private void OnPollTimerTick(object e, EventArgs r)
		{
			lock (syncRoot)
			{
				// WaitOne(0) returns false at once if the semaphore is already held, and the tick
				// is skipped.
				if (!HasConverter() || Converter.State != DeviceStates.Running || !pollSemaphore.WaitOne(0))
					return;
				ChannelsConfigurationProvider channels = new ChannelsConfigurationProvider(Converter);
				try
				{
					BrivaVik.Signals.Signal[] data = Converter.GetData();
					ApplyProbeUnits(data, channels.GetChannelIndices());
					WriteToBuffers(data, channels);
					Signal1 signal = signalBuffer.GetLatestData();
					Signal1 reference = referenceBuffer.GetLatestData();
					Signal1 auxiliary = auxiliaryBuffer.GetLatestData();
					// The arguments go in V, X, strobe order, which matches the call in
					// OnConverterDataReady.
					PublishData(reference, auxiliary, signal);
					if (probeStateChanged)
						ReconfigureCapture(true);
				}
				catch (ConverterDisconnectedException)
				{
				}
				finally
				{
					pollSemaphore.Release();
				}
			}
		}

		private void WriteToBuffers(BrivaVik.Signals.Signal[] e, ChannelsConfigurationProvider r)
		{
			// Strobe and V use hard casts, so a non-Signal1 value on those channels throws.
			Signal1 signal1 = (Signal1)e[(int)r.GetStrobeChannelIndex()];
			signalBuffer.Write(signal1);
			Signal1 signal2 = (Signal1)e[(int)r.GetVChannelIndex()];
			referenceBuffer.Write(signal2);
			// A negative X index means there is no auxiliary channel.
			if ((int)r.GetXChannelIndex() < 0)
				return;
			// The auxiliary channel is written only when it actually holds a Signal1.
			Signal1 signal3 = e[(int)r.GetXChannelIndex()] as Signal1;
			if (signal3 != null)
				auxiliaryBuffer.Write(signal3);
		}

		private void OnConverterDataReady(object e, EventArgs r)
		{
			lock (syncRoot)
			{
				try
				{
					// This returns while the converter is Running, so this path handles data only
					// outside that state.
					if (!HasConverter() || Converter.State == DeviceStates.Running)
						return;
					BrivaVik.Signals.Signal[] data = Converter.GetData();
					if (probeStateChanged)
						ReconfigureCapture(false);
					// The next capture is queued before the null check, so it is queued even when
					// no data arrived.
					QueueDataReadyWork();
					if (data == null)
						return;
					ChannelsConfigurationProvider channels = new ChannelsConfigurationProvider(Converter);
					ApplyProbeUnits(data, channels.GetChannelIndices());
					// Unlike the poll path, the raw channel signals are published without
					// buffering.
					BrivaVik.Signals.Signal signal = data[(int)channels.GetVChannelIndex()];
					BrivaVik.Signals.Signal signal1 = null;
					if ((int)channels.GetXChannelIndex() >= 0)
						signal1 = data[(int)channels.GetXChannelIndex()];
					BrivaVik.Signals.Signal signal2 = data[(int)channels.GetStrobeChannelIndex()];
					PublishData(signal, signal1, signal2);
				}
				catch (ConverterDisconnectedException)
				{
					ScheduleConverterClose();
				}
				catch (Exception ex)
				{
					Velbebex.Common.Tracer.WriteExceptionAsInfo(ex, true);
					// Any other error is traced and capture is stopped, but the converter stays
					// assigned.
					StopController();
				}
			}
		}

		private void ScheduleConverterClose()
		{
			Velbebex.Common.ThreadPool.StartNew(new WaitCallback(CloseConverter), "CloseConverter", null);
		}

		private void QueueDataReadyWork()
		{
			Velbebex.Common.ThreadPool.StartNew(new WaitCallback(StartNextCapture), "ConverterDataReady", null);
		}

		private void PublishData(BrivaVik.Signals.Signal e, BrivaVik.Signals.Signal r, BrivaVik.Signals.Signal v)
		{
			SignalF signalF1 = SignalF.Convert(e);
			SignalF signalF2 = SignalF.Convert(r);
			SignalF signalF3 = SignalF.Convert(v);
			// Nothing is published when the V signal does not convert, and only V feeds the
			// min/max update.
			if (signalF1 == null)
				return;
			base.OnNewData(signalF1, signalF2, signalF3);
			base.OnNewMinMax(signalF1);
		}

		private void ApplyProbeUnits(BrivaVik.Signals.Signal[] e, int[] r)
		{
			IDeviceProbeStatus[] channelProbeStatuses = Converter?.GetChannelProbeStatuses();
			// Without probe statuses, all channels keep their existing units.
			if (channelProbeStatuses == null)
				return;
			foreach (int index in r)
			{
				if (index >= 0)
				{
					IDeviceProbeStatus deviceProbeStatus = channelProbeStatuses[index];
					bool isAccelerometer;
					if (deviceProbeStatus == null)
					{
						isAccelerometer = false;
					}
					else
					{
						var probeName = deviceProbeStatus.ProbeName;
						// A null probe name is compared as its default value.
						isAccelerometer = probeName.GetValueOrDefault() == Velbebex.Interfaces.DalDefinitions.VelbebexConnectProbe.Accelerometer;
					}
					if (isAccelerometer)
						e[index].UnitY = VelbebexAuto.DSP.GForceBase.Instance;
				}
			}
		}

		private void OnIntelligentProbeStateChanged()
		{
			probeStateChanged = true;
		}

		private void ReconfigureCapture(bool restartCapture)
		{
			if (Converter == null)
				return;
			// The timer is stopped first so that no poll reads data while the converter is being
			// set up again.
			pollTimer.Stop();
			Converter.StopCapture();
			setupConverter(Converter);
			// The data-ready path passes false, because it queues its own next capture.
			if (restartCapture)
			{
				Converter.StartCapture();
				if (Converter.CaptureMode == CaptureMode.Streaming)
					pollTimer.Start();
			}
			probeStateChanged = false;
		}

		private void CloseConverter(object e)
		{
			// The lock is re-entrant, so the Converter setter below can take syncRoot again on
			// this thread.
			lock (syncRoot)
			{
				this.StopController();
				IConverter converter = this.Converter;
				if (converter != null)
					converter.Close();
				Converter = null;
			}
		}
	}
}
