using System;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser.ExtendedDrop
{
    /// <summary>
    /// A processing step for calculating the minimum voltage of the starter motor during cranking.
    /// </summary>
    public class StarterMotorMinVoltageProcessor : IValueStep, IStepDetails, IProcessingStep
    {
        /// <summary>
        /// Error starts true. If the signal arithmetic below throws, Error stays true because it is
        /// cleared only afterwards.
        /// </summary>
        public StarterMotorMinVoltageProcessor() { this.Error = true; }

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
            get { return Properties.Resources.ResourceText100().Trim(); }
        }

        /// <summary>
        /// Gets the section under which this test will output/show its results.
        /// </summary>
        public ResultSection Section
        {
            // The result is reported under a different section than the charging steps.
            get { return (ResultSection)ConstantData.GetInt(3); }
        }

        /// <summary>
        /// Gets the result as volts.
        /// </summary>
        public string StringValue
        {
            get { return new Velbebex.Common.EngineeringNumber(Convert.ToSingle(Value), Velbebex.Common.EngineeringUnit.Volts).ToString(ConstantData.GetInt(2)); }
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
        /// Runs this processor.
        /// </summary>
        /// <param name="analyzer">The analyser holding the signals to operate on.</param>
        public void Run(BatteryTestAnalyser analyzer)
        {
            // There is no null check, so both ExtraVoltages signals must be present before Run.
            // The difference gives the voltage across the motor itself, and its lowest point
            // becomes Value.
            SignalF genDiff = analyzer.ExtraVoltages.StarterMotorPositiveDuringCranking - analyzer.ExtraVoltages.GroundPathVoltage;

            Error = false;
            /* set the computed value to the property */
            Value = genDiff.RangeY.Low;
        }
    }
}
