using System;
using System.Collections.Generic;
using BrivaVik.Signals;

namespace StarterTest.Analyser
{
	/// <summary>A starter test: when it was captured, its event log and the battery voltage and current through the start.</summary>
	public class StarterTestArgs
	{
		public DateTime CaptureTime { get; set; }

		public List<string> EventLog { get; } = new List<string>();

		public SignalF BatteryVoltage { get; set; }

		public SignalF BatteryCurrent { get; set; }

		/// <summary>Takes the signals of a capture that has just finished.</summary>
		public void SetSignals(SignalF batteryVoltage, SignalF batteryCurrent)
		{
			CaptureTime = DateTime.Now;
			BatteryVoltage = batteryVoltage;
			BatteryCurrent = batteryCurrent;
		}
	}
}
