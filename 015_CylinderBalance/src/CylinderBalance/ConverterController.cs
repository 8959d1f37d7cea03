using System;

internal sealed class ConverterController
{
	private static readonly BrivaVik.Ranges.RangeD InputRange = new BrivaVik.Ranges.RangeD(-0.3, 0.7);

	private Velbebex.Devices.IConverter converter;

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
		Velbebex.Devices.IConverter e = GetConverter();
		e.StopCapture();
		e.DisableAllChannels();
		Velbebex.Devices.Probes.IProbeSource s = MelnoZa.Common.ConverterExtensions.Channels(e)[0];
		if (s != null)
		{
			s.Probe = null;
		}
		MelnoZa.Common.ConverterExtensions.Channels(e)[0].SetInputRangeAndCoupling(InputRange, Velbebex.Common.DalDefinitions.ChannelCouplings.AC);
		MelnoZa.Common.ConverterExtensions.Channels(e)[0].Enable();
		e.CaptureMode = Velbebex.Devices.CaptureMode.Block;
		e.TimeBase.Rate = ConstantTables.GetDouble(45);
		double count = Math.Ceiling(e.TimeBase.Rate * duration);
		BrivaVik.Ranges.RangeL countLimits = e.TimeBase.CountLimits;
		if (count <= countLimits.High)
		{
			e.TimeBase.Count = (long)Math.Ceiling(e.TimeBase.Rate * duration);
		}
		else
		{
			Velbebex.Devices.ITimeBase timeBase = e.TimeBase;
			countLimits = e.TimeBase.CountLimits;
			timeBase.Count = countLimits.High;
			e.TimeBase.Rate = e.TimeBase.Count / duration;
		}
		e.Trigger.Source = new Velbebex.Devices.Triggers.NoTriggerTriggerSource();
		e.StartCapture();
	}

	public void ConfigureStreamingCapture(double duration)
	{
		Velbebex.Devices.IConverter e = GetConverter();
		e.DisableAllChannels();
		Velbebex.Devices.Probes.IProbeSource s = MelnoZa.Common.ConverterExtensions.Channels(e)[0];
		if (s != null)
		{
			s.Probe = null;
		}
		MelnoZa.Common.ConverterExtensions.Channels(e)[0].SetInputRangeAndCoupling(InputRange, Velbebex.Common.DalDefinitions.ChannelCouplings.AC);
		MelnoZa.Common.ConverterExtensions.Channels(e)[0].Enable();
		e.CaptureMode = Velbebex.Devices.CaptureMode.Streaming;
		e.TimeBase.Rate = ConstantTables.GetDouble(45);
		double count = Math.Ceiling(e.TimeBase.Rate * duration);
		BrivaVik.Ranges.RangeL countLimits = e.TimeBase.CountLimits;
		if (count <= countLimits.High)
		{
			e.TimeBase.Count = (long)Math.Ceiling(e.TimeBase.Rate * duration);
		}
		else
		{
			Velbebex.Devices.ITimeBase timeBase = e.TimeBase;
			countLimits = e.TimeBase.CountLimits;
			timeBase.Count = countLimits.High;
			e.TimeBase.Rate = e.TimeBase.Count / duration;
		}
		e.Trigger.Source = new Velbebex.Devices.Triggers.NoTriggerTriggerSource();
	}

	public void ConfigureProbeCheck()
	{
		Velbebex.Devices.IConverter e = GetConverter();
		e.DisableAllChannels();
		Velbebex.Devices.Probes.IProbeSource s = MelnoZa.Common.ConverterExtensions.Channels(e)[0];
		if (s != null)
		{
			s.Probe = null;
		}
		MelnoZa.Common.ConverterExtensions.Channels(e)[0].SetInputRangeAndCoupling(new BrivaVik.Ranges.RangeD(-1450.0, 1430.0), Velbebex.Common.DalDefinitions.ChannelCouplings.DC);
		MelnoZa.Common.ConverterExtensions.Channels(e)[0].Enable();
		e.CaptureMode = Velbebex.Devices.CaptureMode.Block;
		e.TimeBase.Rate = 2E+06;
		e.TimeBase.Count = 50L;
		e.Trigger.Source = new Velbebex.Devices.Triggers.NoTriggerTriggerSource();
	}
}
