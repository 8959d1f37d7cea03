using System;
using System.Linq;
using Velbebex.Common;
using BrivaVik.Signals;
using BrivaVik.Ranges;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser.Charging
{
    /// <summary>
    /// The charging ripple processor.
    /// </summary>
    public class ChargingRippleProcessor : IValueStep, IStepDetails, IProcessingStep, IResultProvider
    {
        /// <summary>
        /// Error starts true, so an early return leaves the result marked invalid.
        /// </summary>
        public ChargingRippleProcessor() { this.Error = true; }

        private TestResult _result;
        /// <summary>
        /// The assesed result for the ripple.
        /// </summary>
        public TestResult Result
        {
            get { return _result; }
            private set { _result = value; }
        }

        private bool _error;
        private double _value;


        /// <summary>
        /// The error indicator of the computation. Will get set, when an error occurred. This can be used,
        /// to check, if the result is valid or correct.
        /// </summary>
        public bool Error
        {
            get { return _error; }
            private set { _error = value; }
        }

        /// <summary>
        /// Gets the description of this step, which can be used for later output of the result and it's context.
        /// </summary>
        public string Description
        {
            get { return Properties.Resources.ResourceText052(); }
        }

        /// <summary>
        /// Gets the result in its base numeric type.
        /// </summary>
        public double Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        /// <summary>
        /// Gets the result in its string representation.
        /// </summary>
        public string StringValue
        {
            get { return new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Volts).ToString(0); }
        }

        /// <summary>
        /// Gets the section under which this test will output/show its results.
        /// </summary>
        public ResultSection Section
        {
            get { return (ResultSection)ConstantData.GetInt(2); }
        }

        /// <summary>
        /// Runs this processor.
        /// </summary>
        /// <param name="analyzer">The analyser holding the signals to operate on.</param>
        public void Run(BatteryTestAnalyser analyzer)
        {
            if (analyzer.CrossingPoints.FullyCharging == null
                || analyzer.Signals.BatteryVoltage == null || analyzer.Signals.BatteryVoltageLP == null) return;

            // This is the same window as in ChargingCurrentProcessor: from the fully-charging
            // crossing, clipped to the shorter voltage signal.
            RangeD use = new RangeD(analyzer.CrossingPoints.FullyCharging.Value, Math.Min(analyzer.CrossingPoints.FullyCharging.Value + ConstantData.GetDouble(14), Math.Min(analyzer.Signals.BatteryVoltage.RangeX.High, analyzer.Signals.BatteryVoltageLP.RangeX.High)));

            /* Calculate ripple voltage as difference between raw and preconditioned signal */
            var ripple = new SignalF(analyzer.Signals.BatteryVoltage, use.Low, use.High);
            // Subtracting the low-passed copy over the same window leaves only the fast variation
            // around the smoothed level.
            ripple.Subtract(new SignalF(analyzer.Signals.BatteryVoltageLP, use.Low, use.High));

            double sum = ConstantData.GetDouble(8);
            int d = 0;
            // The cast truncates, so a trailing partial segment is ignored.
            RangeD[] segments = new RangeD[(int)(use.Length / ConstantData.GetDouble(46))];
            // A window shorter than one segment returns here with Error still true. This also
            // keeps the averaging below from dividing by zero.
            if (segments.Length == 0) return;

            for (; d < segments.Length; d ++)
            {
                double segmentStart = use.Low + d * ConstantData.GetDouble(46);
                segments[d] = ripple.GetRangeY(segmentStart, segmentStart + ConstantData.GetDouble(46));
                // Each segment contributes its peak-to-peak span (the length of its Y range), so
                // Value is the mean peak-to-peak ripple across segments.
                sum += segments[d].Length;
            }

            sum /= segments.Length;

            Value = sum;
            Result = (TestResult)ConstantData.GetInt(0);
            // The GetDouble(14) threshold is tested first, so it decides the result whenever both
            // thresholds are exceeded.
            if (Value > ConstantData.GetDouble(14))
                Result = (TestResult)ConstantData.GetInt(2);
            else if (Value > ConstantData.GetDouble(37))
                Result = (TestResult)ConstantData.GetInt(1);

            Error = false;
        }
    }
}
