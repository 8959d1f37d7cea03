using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser.Charging
{
    /// <summary>
    /// The charging voltage processor.
    /// </summary>
    public class ChargingVoltageProcessor : IValueStep, IStepDetails, IProcessingStep, IResultProvider, ICommentedStep
    {
        /// <summary>
        /// Error starts true, so an early return leaves the result marked invalid.
        /// </summary>
        public ChargingVoltageProcessor() { this.Error = true; }

        private bool _error;
        private double _value;


        private string _comment;
        /// <summary>
        /// The optional comment to this test result.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            private set { _comment = value; }
        }

        private TestResult _result;
        /// <summary>
        /// The assesed test result of the charging voltage.
        /// </summary>
        public TestResult Result
        {
            get { return _result; }
            private set { _result = value; }
        }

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
            get { return Properties.Resources.ResourceText062(); }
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
            get { return new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Volts).ToString(ConstantData.GetInt(2)); }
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
            // Without the cranking stop time or the low-passed voltage, Run returns here and Error
            // stays true.
            if (analyzer.CrankingTimes.Stop == null || analyzer.Signals.BatteryVoltageLP == null) return;

            // Averaging starts at the sample where cranking stopped and runs to the end of the
            // signal.
            int start = analyzer.Signals.BatteryVoltageLP.ConvertX(analyzer.CrankingTimes.Stop.Value);

            // This uses the same segmentation as ChargingCurrentProcessor. Floor drops trailing
            // samples, and a zero scount makes every segment average NaN.
            int scount = (int)Math.Floor((analyzer.Signals.BatteryVoltageLP.Length - start) / ConstantData.GetDouble(10));
            List<double> segmentValues = new List<double>(ConstantData.GetInt(20));

            for (int index = 0; index < ConstantData.GetInt(20); index ++)
            {
                double sum = ConstantData.GetDouble(8);

                for (int i = 0; i < scount; i ++)
                    sum +=analyzer.Signals.BatteryVoltageLP.Data[start ++];

                segmentValues.Add(sum / scount);
            }

            // The highest segment average, not the median, is taken as the charging voltage.
            Value = ArrayTools.Max(segmentValues.ToArray());

            // The value is rounded to 0.1 and then divided into per-cell volts.
            // ChargingStatusProcessor repeats this from Value, so both must stay identical.
            double actualCellChargeVoltage = Math.Round(Value, 1) / ((int)analyzer.Args.BatterySystemVoltage / ConstantData.GetDouble(9));
            double maximumAllowedChargingVoltage = ConstantData.GetDouble(62) * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, ConstantData.GetDouble(12)) - ConstantData.GetDouble(63) * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, ConstantData.GetDouble(59)) + ConstantData.GetDouble(64) * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, ConstantData.GetDouble(9)) - ConstantData.GetDouble(65) * analyzer.Args.CurrentTemperatureInDegreesCelsius + ConstantData.GetDouble(66);

            // The over-limit test wins when both bounds are violated. Only this branch assigns
            // Comment, so on a fresh instance Comment stays null for every other outcome.
            if (actualCellChargeVoltage > maximumAllowedChargingVoltage)
            {
                Result = (TestResult)ConstantData.GetInt(1);
                Comment = Properties.Resources.ResourceText092();
            }
            else if (actualCellChargeVoltage < ConstantData.GetDouble(25))
                Result = (TestResult)ConstantData.GetInt(2);
            else
                Result = (TestResult)ConstantData.GetInt(0);

            Error = false;
        }
    }
}
