/*
 * Collects a run of 18 averaged signal readings from one sensor channel and reports their mean as
 * a calibration value. Start arms detection. After that, each SetSignal call either stores a
 * reading, or raises an event and restarts the run when the reading jumps away from the running
 * mean or lies too close to the previous calibration. Progress, completion and rejection are
 * reported through events, and Stop disarms it so later readings are ignored. The constructor may
 * first reconfigure the channel's input through the capture controller.
 */
using MelnoZa.Common;
using NoiseVibrationHarshness.Oem;
using NoiseVibrationHarshness.Settings;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Numerics;

namespace NoiseVibrationHarshness.Gui.Wizards.Stages
{
    public class CalibrationProcessor
    {
        private readonly double[] averageSignals;
        private readonly CaptureController controller;
        private readonly VibrationSettings settings;
        private int averageSignalsCount;
        private CaptureState captureState;
        private double calibrationThreshold;
        private double previousCalValue;
        public CalibrationProcessor(CaptureController controller, VibrationSettings settings, ChannelTag channelTag)
        {
            // Eighteen slots fix the run length, so SetProgress reports values from 0 to 18.
            averageSignals = new double[18];
            this.controller = controller;
            this.captureState = CaptureState.Stopped;
            this.settings = settings;
            this.averageSignalsCount = 0;

            // The channel is reset before use only when the settings' lookup behaviour is of this
            // type.
            if (this.settings.FeaturesLookupBehavior is FeaturesLookupBehaviour)
                ResetSpecificCaptureConfiguration(this.controller, this.settings, channelTag);
        }

        public event Action<int>? SetProgress;
        public event Action? Completed;
        public event Action? MovementDetected;
        public event Action? IncorrectSensorDirection;
        /// <summary>
        /// Resetting the count does not clear the array, so values from an earlier run can make
        /// this true and also feed GetCalibratedValue.
        /// </summary>
        public bool HasCalibratedValue => averageSignals.All(x => x != 0);
        public double GetCalibratedValue()
        {
            return averageSignals.Sum() / averageSignals.Length;
        }

        public void Stop()
        {
            captureState = CaptureState.Stopped;
            SetProgress?.Invoke(0);
        }

        public void SetSignal(double averageSignal)
        {
            if (captureState == CaptureState.Detecting)
            {
                var difference = Math.Abs(GetDifferenceSum() - averageSignal);
                // With the default minDiff of 0 this is never true, and the default
                // previousCalValues of 0 is not NaN, so the direction check is off unless Start
                // gets real values.
                var checkPrevCalDiff = Math.Abs(averageSignal - previousCalValue) < calibrationThreshold;
                var checkPrevCalEmpty = double.IsNaN(previousCalValue);
                // Example: a mean so far of 0.50 and a new reading of 0.62 give a difference of
                // 0.12, which is rejected as movement if it exceeds DefaultMinimumVpp.
                if ((averageSignalsCount > 0 && difference > StandardMaxChannelBehavior.DefaultMinimumVpp) || checkPrevCalDiff || checkPrevCalEmpty)
                {
                    if (checkPrevCalDiff || checkPrevCalEmpty)
                        IncorrectSensorDirection?.Invoke();
                    else
                        MovementDetected?.Invoke();

                    // The state stays Detecting, so the run restarts from the next reading.
                    averageSignalsCount = 0;
                    return;
                }

                if (averageSignalsCount != averageSignals.Length)
                {
                    averageSignals[averageSignalsCount++] = averageSignal;
                }
                else
                {
                    // Once all 18 slots are full, every further reading lands here again until
                    // Stop is called.
                    Completed?.Invoke();
                    Tracer.WriteInfo("End of the sensor stationality");
                    foreach (var s in averageSignals)
                        Tracer.WriteInfo($"{s}");

                    Tracer.WriteInfo($"Measured values average: {GetCalibratedValue()}");
                }

                SetProgress?.Invoke(averageSignalsCount);
            }
        }

        public void Start(double previousCalValues = 0, double minDiff = 0)
        {
            previousCalValue = previousCalValues;
            captureState = CaptureState.Detecting;
            averageSignalsCount = 0;
            calibrationThreshold = minDiff;
        }

        private void ResetSpecificCaptureConfiguration(CaptureController controller, VibrationSettings settings,
            ChannelTag channelTag)
        {
            if (controller is null)
                throw new InvalidOperationException("Null reference to controller error.");

            if (controller.ScopeDevice is null)
                throw new ConverterNotFoundException();

            // The controller is stopped around the change so the new range and DC coupling apply
            // before capture resumes.
            controller.Stop();
            var channelIndex = settings.ChannelsConfiguration.GetChannelIndexFromChannelTag(channelTag);
            controller.ScopeDevice.Channels()[(int)channelIndex].SetInputRangeAndCoupling(new NumericRange<double>(-1, 1), ChannelCouplings.DC);
            controller.Start();
        }

        private double GetDifferenceSum()
        {
            var sum = 0.0;
            // Averages only the filled slots; with a count of zero it yields NaN, and the count
            // check in SetSignal keeps that from deciding anything.
            for (var i = 0; i < averageSignalsCount; i++)
            {
                sum += averageSignals[i];
            }

            sum /= averageSignalsCount;
            return sum;
        }
    }
}
