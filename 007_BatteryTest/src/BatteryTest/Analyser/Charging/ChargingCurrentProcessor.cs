using System;
using System.Collections.Generic;
using System.Linq;
using BrivaVik;
using BrivaVik.Signals;
using BrivaVik.Ranges;
using Velbebex.Common;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser.Charging
{
    /// <summary>
    /// The charging current processor.
    /// </summary>
    public class ChargingCurrentProcessor : IValueStep, IStepDetails, IProcessingStep
    {
        /// <summary>
        /// Error starts true, so a Run that returns early or never runs leaves the result marked
        /// invalid.
        /// </summary>
        public ChargingCurrentProcessor() { this.Error = true; }

        private double[] _borders;
        /// <summary>
        /// Gets the x positions of the segment boundaries, which were used for computing the result.
        /// </summary>
        public double[] SegmentBoundaries
        {
            get { return _borders; }
            private set { _borders = value; }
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
            get { return Properties.Resources.ResourceText038(); }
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
            get { return new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Amps).ToString(ConstantData.GetInt(2)); }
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
            // All five inputs must be present. Otherwise Run returns here and Error stays true.
            if (analyzer.Signals.BatteryCurrentLLP == null || analyzer.CrankingTimes.Stop == null || analyzer.CrossingPoints.FullyCharging == null
                || analyzer.Signals.BatteryVoltage == null || analyzer.Signals.BatteryVoltageLP == null)
                return;

            // The window starts at the fully-charging crossing and ends ConstantData.GetDouble(14)
            // later, clipped to whichever voltage signal ends first.
            RangeD use = new RangeD(analyzer.CrossingPoints.FullyCharging.Value, Math.Min(analyzer.CrossingPoints.FullyCharging.Value + ConstantData.GetDouble(14), Math.Min(analyzer.Signals.BatteryVoltage.RangeX.High, analyzer.Signals.BatteryVoltageLP.RangeX.High)));

            int start = analyzer.Signals.BatteryCurrentLLP.ConvertX(use.Low);
            // The samples from start onwards are split into equal segments, and Floor drops the
            // remainder at the end. If fewer samples remain than the divisor, scount is 0 and
            // every segment average becomes NaN (0/0).
            int scount = (int)Math.Floor((analyzer.Signals.BatteryCurrentLLP.Length - start) / ConstantData.GetDouble(10));
            var segmentBorders = new List<double> { analyzer.Signals.BatteryCurrentLLP.ConvertX(start) };
            List<double> segmentValues = new List<double>(ConstantData.GetInt(20));

            for (int index = 0; index < ConstantData.GetInt(20); index ++)
            {
                double sum = ConstantData.GetDouble(8);

                // start advances inside this loop, so consecutive segments are contiguous and
                // never overlap.
                for (int i = 0; i < scount; i ++)
                    sum +=analyzer.Signals.BatteryCurrentLLP.Data[start ++];

                segmentValues.Add(sum / scount);
                // Borders get one entry per segment plus the initial one, so there is always one
                // more border than segments.
                segmentBorders.Add(analyzer.Signals.BatteryCurrentLLP.ConvertX(start));
            }

            // The median keeps a single outlying segment from moving the result. Abs reports the
            // magnitude whatever the current's sign.
            Value = Math.Abs(ArrayTools.Median(segmentValues.ToArray()));
            SegmentBoundaries = segmentBorders.ToArray();
            Error = false;
        }
    }
}
