using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace Velbebex.Devices.Probes
{
	/// <summary>
	/// A linear probe on a scope channel: the channel's volts times the scale give the probe's quantity
	/// (a current clamp: <c>new Probe(name, new Current(amperesPerVolt))</c>). Devices convert the captured
	/// signal with <see cref="ConvertI"/> and the requested range with <see cref="InvConvert"/>.
	/// </summary>
	public class Probe : IProbe
	{
		private readonly string name;
		private readonly Unit scale;

		public Probe(string name, Unit scale)
		{
			this.name = name;
			this.scale = scale;
		}

		public string Name => name;

		/// <summary>Converts the signal in place from volts to the probe's quantity.</summary>
		public Signal ConvertI(Signal signal)
		{
			signal.Scale(scale.Value);
			signal.UnitY = scale.Base;
			return signal;
		}

		public RangeD Convert(RangeD range) => new RangeD(range.Low * scale.Value, range.High * scale.Value);

		public RangeD InvConvert(RangeD range) => new RangeD(range.Low / scale.Value, range.High / scale.Value);
	}
}
