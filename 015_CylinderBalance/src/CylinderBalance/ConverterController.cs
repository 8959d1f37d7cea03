/*
 * Sets up the first channel of the connected converter for one of three capture setups. The
 * converter is held in one field set through SetConverter, and every Configure method throws
 * ConverterNotFoundException until a converter has been set. Each setup disables all channels,
 * clears the probe on channel 0, sets that channel's range and coupling, picks a capture mode and
 * sample rate and count, then sets a no-trigger source.
 */
using System;

internal sealed class ConverterController
{
	private static readonly BrivaVik.Ranges.RangeD InputRange = new BrivaVik.Ranges.RangeD(-0.3, 0.7);

	private Velbebex.Devices.IConverter converter;

	/// <summary>
	/// Central guard for the Configure methods, so none of them ever works on a null converter.
	/// </summary>
	private Velbebex.Devices.IConverter GetConverter()
	{
		if (converter == null)
		{
			throw new Velbebex.Devices.ConverterNotFoundException();
		}
		return converter;
	}

	public void SetConverter(Velbebex.Devices.IConverter value)
	{
		converter = value;
	}

	public bool IsConnected()
	{
		return converter != null;
	}

	public void ConfigureCapture(double duration)
	{
		Velbebex.Devices.IConverter scope = GetConverter();
		// Capture is stopped before the channel and timebase settings change, and it is restarted
		// only at the end of this method.
		scope.StopCapture();
		scope.DisableAllChannels();
		Velbebex.Devices.Probes.IProbeSource probeSource = MelnoZa.Common.ConverterExtensions.Channels(scope)[0];
		if (probeSource != null)
		{
			probeSource.Probe = null;
		}
		MelnoZa.Common.ConverterExtensions.Channels(scope)[0].SetInputRangeAndCoupling(InputRange, Velbebex.Common.DalDefinitions.ChannelCouplings.AC);
		MelnoZa.Common.ConverterExtensions.Channels(scope)[0].Enable();
		scope.CaptureMode = Velbebex.Devices.CaptureMode.Block;
		scope.TimeBase.Rate = ConstantTables.GetDouble(45);
		// The samples needed to cover the duration are rounded up, so the capture is never shorter
		// than asked for.
		double count = Math.Ceiling(scope.TimeBase.Rate * duration);
		BrivaVik.Ranges.RangeL countLimits = scope.TimeBase.CountLimits;
		// If the sample count fits the device limit, the rate is kept. Otherwise the count is
		// capped and the rate is lowered to fit; for example, with a limit of 1,000,000 and a 2 s
		// duration, the rate becomes 500,000.
		if (count <= countLimits.High)
		{
			scope.TimeBase.Count = (long)Math.Ceiling(scope.TimeBase.Rate * duration);
		}
		else
		{
			Velbebex.Devices.ITimeBase timeBase = scope.TimeBase;
			countLimits = scope.TimeBase.CountLimits;
			timeBase.Count = countLimits.High;
			scope.TimeBase.Rate = scope.TimeBase.Count / duration;
		}
		scope.Trigger.Source = new Velbebex.Devices.Triggers.NoTriggerTriggerSource();
		scope.StartCapture();
	}

	/// <summary>
	/// Same setup as ConfigureCapture, but in Streaming mode. Unlike ConfigureCapture, it calls
	/// neither StopCapture nor StartCapture.
	/// </summary>
	public void ConfigureStreamingCapture(double duration)
	{
		Velbebex.Devices.IConverter scope = GetConverter();
		scope.DisableAllChannels();
		Velbebex.Devices.Probes.IProbeSource probeSource = MelnoZa.Common.ConverterExtensions.Channels(scope)[0];
		if (probeSource != null)
		{
			probeSource.Probe = null;
		}
		MelnoZa.Common.ConverterExtensions.Channels(scope)[0].SetInputRangeAndCoupling(InputRange, Velbebex.Common.DalDefinitions.ChannelCouplings.AC);
		MelnoZa.Common.ConverterExtensions.Channels(scope)[0].Enable();
		scope.CaptureMode = Velbebex.Devices.CaptureMode.Streaming;
		scope.TimeBase.Rate = ConstantTables.GetDouble(45);
		double count = Math.Ceiling(scope.TimeBase.Rate * duration);
		BrivaVik.Ranges.RangeL countLimits = scope.TimeBase.CountLimits;
		if (count <= countLimits.High)
		{
			scope.TimeBase.Count = (long)Math.Ceiling(scope.TimeBase.Rate * duration);
		}
		else
		{
			Velbebex.Devices.ITimeBase timeBase = scope.TimeBase;
			countLimits = scope.TimeBase.CountLimits;
			timeBase.Count = countLimits.High;
			scope.TimeBase.Rate = scope.TimeBase.Count / duration;
		}
		scope.Trigger.Source = new Velbebex.Devices.Triggers.NoTriggerTriggerSource();
	}

	public void ConfigureProbeCheck()
	{
		Velbebex.Devices.IConverter scope = GetConverter();
		scope.DisableAllChannels();
		Velbebex.Devices.Probes.IProbeSource probeSource = MelnoZa.Common.ConverterExtensions.Channels(scope)[0];
		if (probeSource != null)
		{
			probeSource.Probe = null;
		}
		// Uses a wide DC-coupled range instead of the AC InputRange used for the other setups.
		MelnoZa.Common.ConverterExtensions.Channels(scope)[0].SetInputRangeAndCoupling(new BrivaVik.Ranges.RangeD(-1450.0, 1430.0), Velbebex.Common.DalDefinitions.ChannelCouplings.DC);
		MelnoZa.Common.ConverterExtensions.Channels(scope)[0].Enable();
		scope.CaptureMode = Velbebex.Devices.CaptureMode.Block;
		// 50 samples at 2E+06 per second cover 25 microseconds.
		scope.TimeBase.Rate = 2E+06;
		scope.TimeBase.Count = 50L;
		scope.Trigger.Source = new Velbebex.Devices.Triggers.NoTriggerTriggerSource();
	}
}
