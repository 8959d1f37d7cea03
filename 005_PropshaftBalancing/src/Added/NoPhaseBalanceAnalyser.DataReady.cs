using BrivaVik.Signals;

namespace PropshaftBalancing.Analyser.NoPhase
{
    public partial class NoPhaseBalanceAnalyser
    {
        /// <summary>Spread (same unit as the amplitudes) beyond which a capture is left out of a step's average.</summary>
        private const double AmplitudeTolerance = double.MaxValue;

        /// <summary>
        /// Takes the speed from the strobe and the vibration amplitude at the shaft's frequency; while a step runs
        /// at the desired speed, collects the amplitudes and, once the configured number is in, finishes the step
        /// with their average.
        /// </summary>
        protected override void DataReady(SignalF vibration, SignalF vibration2, SignalF strobe)
        {
            currentRpm = (int)(BalancingValidator.GetTriggerFrequency(strobe) * 60);
            CurrentRPM = currentRpm;

            var amplitude = Analyse(vibration, strobe);
            if (!Running || !WithinRpmRange || amplitudes.Count >= Config.NumberOfCaptures)
            {
                return;
            }

            amplitudes.Add(amplitude);
            PercentageComplete = amplitudes.Count * 100 / Config.NumberOfCaptures;
            if (PercentageComplete < 100)
            {
                return;
            }

            Running = false;
            currentAmplitude = NoPhaseResultAverager.CalculatePhaseAndMagnitudeStatistic(amplitudes, AmplitudeTolerance);
            amplitudes.Clear();
            StepController.FinishStep();
        }
    }
}
