/*
 * Collects a fixed number of accepted signal readings for one accelerometer channel and averages
 * them into a calibrated value. Start arms the processor with a previous calibration and a minimum
 * change. Each SetSignal call then either rejects the reading or stores it and reports the new
 * count. A rejection raises IncorrectSensorDirection or MovementDetected and restarts the count at
 * zero. Once the buffer is full, further readings raise Completed and log the stored values
 * instead of being stored. The constructor may reconfigure the capture channel before any of this.
 */
using MelnoZa.Common;
using NoiseVibrationHarshness.Settings;
using Velbebex.Common;
using System;
using System.Linq;

namespace NoiseVibrationHarshness.AccelerometerCalibration
{
    public partial class CalibrationProcessor
    {
        private readonly double[] _Samples;
        private readonly CaptureController _CaptureController;
        private readonly VibrationSettings _Settings;
        private readonly IProgress<int> _ProgressReporter;
        private int _SampleIndex;
        /// <summary>
        /// Only Started lets SetSignal act; Stop switches it off until the next Start.
        /// </summary>
        private ToggleState _State;
        private double _LimitMin;
        private double _PreviousSample;

        public CalibrationProcessor(CaptureController controller, VibrationSettings settings, ChannelTag channelTag, IProgress<int> progressReporter)
        {
            _ProgressReporter = progressReporter;
            _CaptureController = controller;
            _Samples = new double[ANALYZED_SAMPLES];
            _Settings = settings;
            if (_Settings.OemFeatures is OemFeatures)
                SetupChannel(channelTag);
        }

        public event EventHandler? Completed;
        public event EventHandler? MovementDetected;
        public event EventHandler? IncorrectSensorDirection;

        /// <summary>
        /// True only when every slot holds a nonzero reading.
        /// </summary>
        public bool HasCalibratedValue => Array.TrueForAll(_Samples, s => s != 0);
        public double GetCalibratedValue() => _Samples.Sum() / _Samples.Length;
        public void Stop()
        {
            _State = ToggleState.Stopped;
        }

        public void SetSignal(double averageSignal)
        {
            if (_State == ToggleState.Started)
            {
                var average = GetAverageSignal();
                // A reading too close to the previous calibration counts as a wrong sensor
                // direction. With the default minDiff of 0 this never triggers, since an absolute
                // value is never below zero.
                var minCrossed = System.Math.Abs(averageSignal - _PreviousSample) < _LimitMin;
                // Compares against the mean of the readings stored so far. The index check skips
                // the first reading, where that mean is 0/0 and so NaN. Example: stored 1000 and
                // 1010 give 1005, so 1600 counts as movement.
                var externalForce = _SampleIndex > 0 && System.Math.Abs(average - averageSignal) > 500;
                var nan = double.IsNaN(_PreviousSample);
                if (externalForce || minCrossed || nan)
                {
                    if (minCrossed || nan)
                        IncorrectSensorDirection?.Invoke(this, EventArgs.Empty);
                    else
                        MovementDetected?.Invoke(this, EventArgs.Empty);
                    // Any rejection restarts filling from the first slot.
                    _SampleIndex = 0;
                    return;
                }

                if (_SampleIndex != _Samples.Length)
                {
                    _Samples[_SampleIndex++] = averageSignal;
                }
                else
                {
                    // The index stays at the buffer length, so every later call while Started
                    // raises Completed again.
                    Completed?.Invoke(this, EventArgs.Empty);
                    Tracer.WriteInfo("AverageSignalChanged completed, values:");
                    foreach (var value in _Samples)
                        Tracer.WriteInfo($"{value}");
                    Tracer.WriteInfo($"AverageSignalChanged completed, averageSignal: {GetCalibratedValue()}");
                }
                _ProgressReporter.Report(_SampleIndex);
            }
        }

        public void Start(double previousCalValues = default, double minDiff = default)
        {
            _PreviousSample = previousCalValues;
            _LimitMin = minDiff;
            _State = ToggleState.Started;
            _SampleIndex = 0;
        }

        private void SetupChannel(ChannelTag channelTag)
        {
            if (_CaptureController == null)
                throw new InvalidOperationException("CaptureController not set");
            if (_CaptureController.ScopeDevice == null)
                throw new Velbebex.Devices.ConverterNotFoundException();

            // Capture is stopped while the channel range and coupling are changed, then restarted.
            _CaptureController.Stop();

            var scopeChannel = _Settings.ChannelsConfiguration.GetChannelIndexFromChannelTag(channelTag);
            var channelsSettings = _CaptureController.ScopeDevice.Channels();
            channelsSettings[(int)scopeChannel].SetInputRangeAndCoupling(new Velbebex.Numerics.NumericRange<double>(12, 88), Velbebex.Common.DalDefinitions.ChannelCouplings.DCV);

            _CaptureController.Start();
        }

        private double GetAverageSignal()
        {
            double avg = 0;
            for (int i = 0; i < _SampleIndex; i++)
            {
                avg += _Samples[i];
            }
            // Divides by the count filled so far, not by the buffer length.
            avg /= _SampleIndex;
            return avg;
        }
    }
}
