using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Text;

namespace Velbebex.Devices
{
	public sealed partial class PS4000 : BaseDevice, IDeviceSeriesSupportsIEPE
	{
		/// <summary>
		/// Resets each channel by clearing its probe, selecting the last entry of its
		/// AvailableRanges and disabling it; an empty AvailableRanges array would make the index -1
		/// and throw.
		/// </summary>
		public override void ResetAllChannels()
		{
			EnsureHandleValid();
			if (State != DeviceStates.Open)
			{
				throw new InvalidOperationException(LocalizedStrings.GetString(40157));
			}
			for (int i = 0; i < channels.Length; i++)
			{
				channels[i].Probe = null;
				PS4000Channel channel = channels[i];
				BrivaVik.Ranges.RangeD[] ranges = channels[i].AvailableRanges;
				channel.Range = ranges[ranges.Length - 1];
				channels[i].Disable();
			}
		}

		public override void StartCapture()
		{
			EnsureHandleValid();
			DeviceStates state = State;
			if (state != DeviceStates.Open)
			{
				if (state == DeviceStates.Disconnected)
				{
					throw new ConverterDisconnectedException();
				}
				throw new ConverterException(LocalizedStrings.GetString(40119));
			}
			// Only indices 0 to 3 are checked, and each index is guarded by the array length, so a
			// shorter channel array is handled without an index error.
			bool anyEnabled = (channels.Length > 0 && channels[0].Enabled)
				|| (channels.Length > 1 && channels[1].Enabled)
				|| (channels.Length > 2 && channels[2].Enabled)
				|| (channels.Length > 3 && channels[3].Enabled);
			if (!anyEnabled)
			{
				throw new ConverterException(LocalizedStrings.GetString(40258));
			}
			// The device is configured and dataReady is cleared before either capture path starts.
			ConfigureDevice();
			dataReady = false;
			if (captureMode == CaptureMode.Block)
			{
				StartBlockCapture();
				return;
			}
			if (captureMode == CaptureMode.Streaming)
			{
				// State is read again here, after ConfigureDevice has run, rather than reusing the
				// earlier local copy.
				if (State == DeviceStates.Disconnected)
				{
					throw new ConverterDisconnectedException();
				}
				if (State != DeviceStates.Open)
				{
					throw new ConverterException(LocalizedStrings.GetString(40119));
				}
				StartStreamingCapture();
				return;
			}
			throw new ConverterException(LocalizedStrings.GetString(40461));
		}

		public override void StopCapture()
		{
			// Closed, Disconnected and Open all return without a driver call, so the stop is only
			// sent from any other state.
			if (State == DeviceStates.Closed)
			{
				return;
			}
			if (State == DeviceStates.Disconnected || State == DeviceStates.Open)
			{
				return;
			}
			// While isBusy is set, nothing is done and State is left unchanged.
			if (!isBusy)
			{
				try
				{
					lock (BaseDevice.DriverLock)
					{
						CheckStatus(DriverApi.Stop(Handle));
					}
				}
				catch (global::System.Exception ex)
				{
					HandleDriverException(ex);
				}
				// State becomes Open after the stop attempt, whether or not the driver call threw.
				State = DeviceStates.Open;
			}
		}

		public override BrivaVik.Signals.Signal[] GetData()
		{
			// Block mode reads a single block; streaming mode returns the signals buffered so far.
			switch (captureMode)
			{
			case CaptureMode.Block:
				return ReadBlockData();
			case CaptureMode.Streaming:
				return ReadBufferedSignals();
			default:
				throw new InvalidOperationException($"{LocalizedStrings.GetString(40590)}{captureMode}");
			}
		}

		public override string ToString()
		{
			// The hardware version is shown only when it is nonzero, in which case it follows the
			// model.
			if (HardwareVersion != 0)
			{
				return $"{LocalizedStrings.GetString(40776)}{model}{LocalizedStrings.GetString(39001)}{HardwareVersion}{LocalizedStrings.GetString(40718)}{deviceInfo.Batch}{LocalizedStrings.GetString(39001)}{deviceInfo.Serial}{LocalizedStrings.GetString(39138)}";
			}
			return $"{LocalizedStrings.GetString(40776)}{model}{LocalizedStrings.GetString(40718)}{deviceInfo.Batch}{LocalizedStrings.GetString(39001)}{deviceInfo.Serial}{LocalizedStrings.GetString(39138)}";
		}

		protected override void Dispose(bool disposing)
		{
			if (!isDisposed)
			{
				// The flag is set before any cleanup, so a second call only reaches base.Dispose.
				isDisposed = true;
				if (disposing)
				{
					try
					{
						if (State == DeviceStates.Capturing)
						{
							StopCapture();
						}
						// Any exception from stopping or closing is swallowed, so base.Dispose
						// still runs.
						Close();
					}
					catch (global::System.Exception)
					{
					}
				}
			}
			base.Dispose(disposing);
		}

		private static void OnStatusChanged(object sender, EventArgs e)
		{
			// The handler is copied to a local so the null check and the call use the same
			// delegate.
			EventHandler eventHandler = onConnectionHandler;
			if (eventHandler != null)
			{
				eventHandler(sender, e);
			}
		}

		private static void OnDeviceRemoved(object sender, EventArgs e)
		{
			EventHandler eventHandler = onRemovalHandler;
			if (eventHandler != null)
			{
				eventHandler(sender, e);
			}
		}

		private static void DisposeSharedEvent(object sender, EventArgs e)
		{
			if (deviceSeriesEvent != null)
			{
				try
				{
					deviceSeriesEvent.Dispose();
					// If Dispose throws, this line is skipped and the field keeps its reference.
					deviceSeriesEvent = null;
				}
				catch (global::System.Exception)
				{
				}
			}
		}

		private static int MapRangeCode(int usbVersion)
		{
			int result;
			// For example, 1 maps to 2 and 2 maps to 3; any other value gives -1.
			switch (usbVersion)
			{
			case 1:
				result = 2;
				break;
			case 2:
				result = 3;
				break;
			default:
				result = -1;
				break;
			}
			return result;
		}
	}
}
