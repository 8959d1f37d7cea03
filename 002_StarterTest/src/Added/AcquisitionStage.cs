/// <summary>The stages the starter capture goes through, in order (see CaptureController.OnTimerTick).</summary>
enum AcquisitionStage
{
	/// <summary>Waiting for a quiet second: voltage and current below 5 before the start ("Ожидание запуска").</summary>
	StopBetweenQuiletsStart,

	/// <summary>Looking for the starting pulse: the voltage falling to 1 V or less.</summary>
	FindStartingPulse,

	/// <summary>Recording on while the voltage at terminal 30 is restored.</summary>
	PowerRestoration,

	/// <summary>Recording the end of the window.</summary>
	Finish,

	/// <summary>The capture is complete: the signals are handed on.</summary>
	Done
}
