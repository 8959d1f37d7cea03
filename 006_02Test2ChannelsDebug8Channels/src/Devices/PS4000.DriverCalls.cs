/*
 * Driver-level plumbing for the PS4000. Captured samples are copied from pinned driver buffers
 * into per-channel managed arrays, and listeners are then notified. ConfigureDevice makes an
 * ordered series of driver calls under DriverLock: channels, the timebase in streaming mode only,
 * then the trigger properties, directions, conditions and delay, or just cleared conditions when
 * there is no channel trigger source. Each step checks its status and throws a ConverterException
 * on failure. CheckStatus, HandleDriverException and CloseWithError turn driver codes and interop
 * failures into device state changes and converter exceptions, and static wrappers build the raw
 * buffer, trigger and unit-info calls.
 */
using System;
using System.Text;
using Velbebex.Common;
using Velbebex.Common.Dal.Settings;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices.Drivers;
using Velbebex.Devices.Triggers;
using Velbebex.Interfaces;

namespace Velbebex.Devices
{
	public sealed partial class PS4000 : BaseDevice, IDeviceSeriesSupportsIEPE
	{
		/// <summary>
		/// In Streaming state, each enabled channel's First and Second arrays grow by nSamples and
		/// the new block is appended; in Capturing state they are replaced by fresh arrays; in any
		/// other state nothing is copied, but OnDataReady still fires.
		/// </summary>
		private void CopyCapturedBlock(DriverHandle driverHandle, int nSamples, uint startIndex, short overflow, uint triggerAt, short triggered, short autoStop, IntPtr pParameters)
		{
			if (_state == DeviceStates.Streaming)
			{
				// Overflow flags are examined only on the streaming path.
				CheckOverRange(overflow);
				for (int j = 0; j < channels.Length; j++)
				{
					if (channels[j].Enabled)
					{
						if (shortBuffers[j].First == null)
						{
							shortBuffers[j].First = new short[nSamples];
						}
						else
						{
							// Array.Resize keeps the old samples. For example, 1000 existing
							// samples plus nSamples 250 gives length 1250, and the copy below
							// writes at 1250 - 250 = 1000, directly after the old data.
							Array.Resize(ref shortBuffers[j].First, shortBuffers[j].First.Length + nSamples);
						}
						// startIndex is the offset into the driver's buffer; the destination
						// offset is always the start of the newly added tail.
						Array.Copy(pinnedBuffers[j].First.Target, (int)startIndex, shortBuffers[j].First, shortBuffers[j].First.Length - nSamples, nSamples);
						if (shortBuffers[j].Second == null)
						{
							shortBuffers[j].Second = new short[nSamples];
						}
						else
						{
							Array.Resize(ref shortBuffers[j].Second, shortBuffers[j].Second.Length + nSamples);
						}
						Array.Copy(pinnedBuffers[j].Second.Target, (int)startIndex, shortBuffers[j].Second, shortBuffers[j].Second.Length - nSamples, nSamples);
					}
				}
			}
			else if (_state == DeviceStates.Capturing)
			{
				for (int i = 0; i < channels.Length; i++)
				{
					if (channels[i].Enabled)
					{
						shortBuffers[i].First = new short[nSamples];
						// The array was just created with nSamples elements, so the destination
						// offset Length - nSamples is 0 here.
						Array.Copy(pinnedBuffers[i].First.Target, (int)startIndex, shortBuffers[i].First, shortBuffers[i].First.Length - nSamples, nSamples);
						shortBuffers[i].Second = new short[nSamples];
						Array.Copy(pinnedBuffers[i].Second.Target, (int)startIndex, shortBuffers[i].Second, shortBuffers[i].Second.Length - nSamples, nSamples);
					}
				}
			}

			OnDataReady(this, EventArgs.Empty);
		}

		/// <summary>
		/// Copying the delegate into a local first means an unsubscribe between the null check and
		/// the call cannot lead to a null invocation.
		/// </summary>
		private void RaiseDataReady()
		{
			EventHandler handler = captureModeHandler;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private void ConfigureDevice()
		{
			StandardDriverStatusCode status = StandardDriverStatusCode.Success;

			// configure the channels
			for (int i = 0; i < channels.Length; i++)
			{
				try
				{
					// the driver lock ensures no other function disturbs the driver while we configure it
					lock (DriverLock)
					{
						// When model is 3, the channel whose index equals
						// MapRangeCode(HardwareVersion) is set up through SetProbe instead of
						// SetChannel; if that channel is disabled, no driver call is made and
						// status keeps its previous value.
						if (model == 3 && i == MapRangeCode(HardwareVersion))
						{
							PS4000Channel channel = channels[i];
							if (channel.Enabled)
							{
								// Only built-in probes of kind OpticalSensor are accepted; any
								// other kind throws NotSupportedException, which the catch passes
								// to HandleDriverException and so rethrows.
								if (channel.Probe is PS4000Channel.BuiltInProbe probe)
								{
									if (probe.GetProbeKind() == PS4000Channel.PS4000Probes.OpticalSensor)
									{
										status = CheckStatus(DriverApi.SetProbe(Handle,
											TimebaseIndex.BuiltIn,
											ChannelRange.Range_1V));
									}
									else
									{
										throw new NotSupportedException($"{probe.GetProbeKind()} {Channel[i].Name} is not supported");
									}
								}
								else
								{
									status = CheckStatus(DriverApi.SetProbe(Handle,
										TimebaseIndex.None,
										ChannelRange.Range_1V));
								}
							}
						}
						else
						{
							// we don't care about disabled channels
							if (channels[i].Enabled)
							{
								var ch = channels[i];
								// The DC flag is the inverse of IsAcCoupled, so an AC-coupled
								// channel passes false.
								status = CheckStatus(DriverApi.SetChannel(Handle,
										(Definitions.Channel)i,
										(BOOL)true,
										(BOOL)!ch.IsAcCoupled(),
										ch.GetChannelRange()));
							}
							else
							{
								// turn off channels because no one is going to use this one
								status = CheckStatus(DriverApi.SetChannel(Handle,
										(Definitions.Channel)i,
										(BOOL)false,
										(BOOL)false,
										ChannelRange.Range_500mV));
							}
						}
					}
				}
				catch (Exception e)
				{
					// HandleDriverException always throws, so the status check below is reached
					// only when no exception occurred.
					HandleDriverException(e);
				}

				if (status != StandardDriverStatusCode.Success)
				{
					throw new ConverterException("Setting Channel Failed.");
				}
			}

			if (captureMode == CaptureMode.Streaming)
			{
				// The timebase outputs are discarded; only a Success status matters, and this step
				// runs only in streaming mode.
				ushort noOverflow = 0;
				try
				{
					// the driver lock ensures no other function disturbs the driver while we configure it
					lock (DriverLock)
					{
						status = CheckStatus(DriverApi.GetTimebase(Handle,
							timeBase.GetRateCode(),
							(int)timeBase.Count,
							out _,
							timeBase.GetUnitCode(),
							out _,
							noOverflow));
					}
				}
				catch (Exception e)
				{
					HandleDriverException(e);
				}
				if (status != StandardDriverStatusCode.Success)
				{
					throw new ConverterException("Setting Timebase Failed.");
				}
			}

			// A trigger source that is null or not a PS4000Channel takes the else branch, which
			// clears all trigger conditions.
			PS4000Channel triggerChannel = Trigger.Source as PS4000Channel;
			if (triggerChannel != null)
			{
				try
				{
					ChannelTriggerSettings[] channelProperties = new ChannelTriggerSettings[channels.Length];

					for (int j = 0; j < channels.Length; j++)
					{
						// Every channel gets threshold settings, not just the trigger source. The
						// last argument is GetFullScaleCode() + 256 truncated to ushort; for
						// example, 32512 becomes 32768.
						channelProperties[j] = new ChannelTriggerSettings((Definitions.Channel)j,
							TriggerThresholdMode.Level,
							channels[j].GetUpperThresholdCode(),
							channels[j].GetLowerThresholdCode(),
							(ushort)(channels[j].GetFullScaleCode() + 256));
					}

					// the driver lock ensures no other function disturbs the driver while we configure it
					lock (DriverLock)
					{
						// This result is not passed through CheckStatus, so NotFound or
						// InvalidHandle lead to the generic ConverterException below rather than
						// the specific ones. AutoTrigger is scaled by 1000 and truncated, so 0.25
						// becomes 250.
						status = DriverApi.SetTriggerChannelProperties(Handle,
							channelProperties,
							(short)channelProperties.Length,
							(BOOL)false,
							(int)(TriggerSettings.AutoTrigger * 1000));
					}
				}
				catch (Exception e)
				{
					HandleDriverException(e);
				}
				if (status != StandardDriverStatusCode.Success)
				{
					throw new ConverterException("Setting Trigger Channel Properties Failed.");
				}

				try
				{
					// the driver lock ensures no other function disturbs the driver while we configure it
					lock (DriverLock)
					{
						// The directions call always takes six values; only 2- and 4-channel
						// devices fill them, and any other count throws inside the try, which is
						// then rethrown.
						if (channels.Length == 2)
							status = CheckStatus(DriverApi.SetTriggerChannelDirections(Handle,
								channels[0].GetThresholdDirection(),
								channels[1].GetThresholdDirection(),
								Definitions.ThresholdDirection.None,
								Definitions.ThresholdDirection.None,
								Definitions.ThresholdDirection.None,
								Definitions.ThresholdDirection.None));
						else if (channels.Length == 4)
							status = CheckStatus(DriverApi.SetTriggerChannelDirections(Handle,
								channels[0].GetThresholdDirection(),
								channels[1].GetThresholdDirection(),
								channels[2].GetThresholdDirection(),
								channels[3].GetThresholdDirection(),
								Definitions.ThresholdDirection.None,
								Definitions.ThresholdDirection.None));
						else
							throw new ConverterException($"Setting Channel Trigger Level Failed. {channels.Length}");
					}
				}
				catch (Exception e)
				{
					HandleDriverException(e);
				}
				if (status != StandardDriverStatusCode.Success)
				{
					throw new ConverterException("Setting Channel Trigger Level Failed.");
				}

				try
				{
					// the driver lock ensures no other function disturbs the driver while we configure it
					lock (DriverLock)
					{
						// The source's channel index is cast to the driver's channel enum to build
						// a single condition that requires only that channel.
						status = CheckStatus(SetChannelTrigger(Handle, (Definitions.Channel)triggerChannel.GetChannelIndex()));
					}
				}
				catch (Exception e)
				{
					HandleDriverException(e);
				}
				if (status != StandardDriverStatusCode.Success)
				{
					throw new ConverterException("Setting Trigger Channel Conditions Failed.");
				}

				try
				{
					// the driver lock ensures no other function disturbs the driver while we configure it
					lock (DriverLock)
					{
						status = CheckStatus(DriverApi.SetTriggerDelay(Handle, 0));
					}
				}
				catch (Exception e)
				{
					HandleDriverException(e);
				}
				if (status != StandardDriverStatusCode.Success)
				{
					throw new ConverterException("Setting Trigger Delay Failed.");
				}
			}
			else
			{
				try
				{
					// the driver lock ensures no other function disturbs the driver while we configure it
					lock (DriverLock)
					{
						// A null array makes SetTriggerConditions send a count of 0, which removes
						// any trigger condition.
						status = CheckStatus(SetTriggerConditions(Handle, null));
					}
				}
				catch (Exception e)
				{
					HandleDriverException(e);
				}
				if (status != StandardDriverStatusCode.Success)
				{
					throw new ConverterException("Setting Trigger Channel Conditions Failed.");
				}
			}
		}

		/// <summary>
		/// A closed handle is checked before an invalid one; State is updated before each throw so
		/// observers see the reason.
		/// </summary>
		private void EnsureHandleValid()
		{
			if (Handle.IsClosed)
			{
				State = DeviceStates.ConverterNotFound;
				throw new ConverterNotFoundException();
			}

			if (Handle.IsInvalid)
			{
				State = DeviceStates.ConverterDisconnected;
				throw new ConverterDisconnectedException();
			}
		}

		/// <summary>
		/// NotFound, InvalidHandle and DriverMethodNotFound throw; every other code, including
		/// other failures, is returned so the caller can compare it with Success.
		/// </summary>
		private StandardDriverStatusCode CheckStatus(StandardDriverStatusCode status)
		{
			switch (status)
			{
				case StandardDriverStatusCode.NotFound:
					// NotFound closes the device before throwing, while InvalidHandle only changes
					// State.
					Close();
					throw new ConverterNotFoundException();
				case StandardDriverStatusCode.InvalidHandle:
					State = DeviceStates.ConverterDisconnected;
					throw new ConverterDisconnectedException();
				case StandardDriverStatusCode.DriverMethodNotFound:
					throw new ConverterDriverErrorException(status.ToString());
			}

			return status;
		}

		/// <summary>
		/// Every path ends in a throw: missing DLLs and entry points close the device with a
		/// specific exception, and everything else is rethrown.
		/// </summary>
		private void HandleDriverException(Exception e)
		{
			if (e is DllNotFoundException)
			{
				// the driver is not installed on the PC
				CloseWithError(new ConverterDriverNotFoundException());
			}
			else if (e is EntryPointNotFoundException)
			{
				// the driver does not have the correct API
				CloseWithError(new ConverterDriverVersionException());
			}
			else
			{
				// we do not want to catch exceptions thrown from a callback below us, so re-throw
				throw e;
			}
		}

		private void CloseWithError(Exception exception)
		{
			// something very wrong has happened so got to a known state and clean up
			State = DeviceStates.ConverterDisconnected;
			// State is set to ConverterDisconnected before Close runs.
			Close();

			throw exception;
		}

		#region drivers

		/// <summary>
		/// The name of the driver as seen by the system
		/// </summary>
		public static string FileName => VersionUtilities.FormatPathForPlatform("ps4000.dll");

		/// <summary>
		/// The version of the driver stored in the Header
		/// </summary>
		public static Version Version
		{
			// A handle of 0 is used because no opened device exists in a static context.
			get
			{
				// this call is static, so device isn't available
				GetDriverInfo(new DriverHandle((short)0), out string driverVersionString, InfoType.DriverVersion);

				return VersionUtilities.ParseVersion(driverVersionString);
			}
		}

		/// <summary>
		/// Uses a two-call pattern: the first call passes a null buffer and length 0 to learn the
		/// required length, and the second fills a builder of that capacity. If the first call
		/// fails, data is empty; the second call's status is returned whatever it is.
		/// </summary>
		private static StandardDriverStatusCode GetDriverInfo(DriverHandle driverHandle, out string data, InfoType infoType)
		{
			StandardDriverStatusCode status = DriverApi.GetUnitInfo(driverHandle, null, 0, out short requiredStringLength, infoType);
			if (status != StandardDriverStatusCode.Success)
			{
				data = string.Empty;
				return status;
			}

			// initialize an empty String of correct length
			StringBuilder dataStringBuilder = new(requiredStringLength);

			status = DriverApi.GetUnitInfo(driverHandle, dataStringBuilder, requiredStringLength, out _, infoType);

			// return the data as a String
			data = dataStringBuilder.ToString();

			return status;
		}

		#region data

		/// <summary>
		/// A null array is passed with length 0.
		/// </summary>
		private static StandardDriverStatusCode SetChannelBuffer(DriverHandle driverHandle, Definitions.Channel channel, short[] data)
		{
			// this method doesn't require DataLengthAndOffset, so it's just passed through
			return DriverApi.SetDataBuffer(driverHandle, channel, data, data == null ? 0 : data.Length);
		}

		/// <summary>
		/// Both buffers null sends a zero-length registration; exactly one null, or unequal
		/// lengths, throws ArgumentException.
		/// </summary>
		private static StandardDriverStatusCode SetChannelBuffers(DriverHandle driverHandle, Definitions.Channel channel, short[] dataMax, short[] dataMin)
		{
			if (dataMax == null && dataMin == null)
			{
				return DriverApi.SetDataBuffers(driverHandle, channel, null, null, 0);
			}

			if (dataMax == null || dataMin == null || dataMax.Length != dataMin.Length)
			{
				throw new ArgumentException("dataMax and dataMin must have same length");
			}

			return DriverApi.SetDataBuffers(driverHandle, channel, dataMax, dataMin, dataMax.Length);
		}

		/// <summary>
		/// A channel maps to one of Condition1 to Condition6 set to True; a channel not listed
		/// leaves every condition as DontCare.
		/// </summary>
		private static StandardDriverStatusCode SetChannelTrigger(DriverHandle driverHandle, Definitions.Channel channel)
		{
			TriggerConditions channelFlags = new TriggerConditions(Definitions.TriggerState.DontCare);
			switch (channel)
			{
				case Definitions.Channel.A:
					channelFlags.Condition1 = Definitions.TriggerState.True;
					break;
				case Definitions.Channel.B:
					channelFlags.Condition2 = Definitions.TriggerState.True;
					break;
				case Definitions.Channel.C:
					channelFlags.Condition3 = Definitions.TriggerState.True;
					break;
				case Definitions.Channel.D:
					channelFlags.Condition4 = Definitions.TriggerState.True;
					break;
				case Definitions.Channel.ExtTrigger:
					channelFlags.Condition5 = Definitions.TriggerState.True;
					break;
				case Definitions.Channel.Aux:
					channelFlags.Condition6 = Definitions.TriggerState.True;
					break;
			}
			TriggerConditions[] conditions = new TriggerConditions[1];
			conditions[0] = channelFlags;

			return SetTriggerConditions(driverHandle, conditions);
		}

		/// <summary>
		/// Because of params, an explicit null stays a null array and is sent with a count of 0.
		/// </summary>
		private static StandardDriverStatusCode SetTriggerConditions(DriverHandle driverHandle, params TriggerConditions[] conditions)
		{
			return DriverApi.SetTriggerChannelConditions(driverHandle,
							conditions,
							conditions == null ? 0 : conditions.Length);
		}

		#endregion
		#endregion
	}

}
