using System;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser.ExtendedDrop
{
    /// <summary>
    /// A processing step for calculating the internal resistance of the starter motor during cranking.
    /// </summary>
    public class StarterMotorTrueResistanceProcessor : IValueStep, IStepDetails, IProcessingStep
    {
        /// <summary>
        /// Error starts true. It stays true if the signal arithmetic or the range lookup throws,
        /// since it is cleared only afterwards.
        /// </summary>
        public StarterMotorTrueResistanceProcessor() { this.Error = true; }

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
            get { return Properties.Resources.ResourceText105().Trim(); }
        }

        /// <summary>
        /// Gets the section under which this test will output/show its results.
        /// </summary>
        public ResultSection Section
        {
            get { return (ResultSection)ConstantData.GetInt(3); }
        }

        /// <summary>
        /// Gets the result in its string representation.
        /// </summary>
        public string StringValue
        {
            get { return new Velbebex.Common.EngineeringNumber(Convert.ToSingle(Value), Velbebex.Common.EngineeringUnit.Ohms).ToString(ConstantData.GetInt(2)); }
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
            // Ohm's law applied to whole signals: motor voltage (starter positive minus ground
            // path) divided by the low-passed cranking current.
            SignalF volrange = (analyzer.ExtraVoltages.StarterMotorPositiveDuringCranking - analyzer.ExtraVoltages.GroundPathVoltage) / analyzer.ExtraVoltages.BatteryCurrentDuringCrankingLP;

            // Only the window from cranking start to ConstantData.GetDouble(54) later is
            // considered, and the lowest resistance in it is taken. CrankingTimes.Start must have
            // a value.
            Value = SignalF.Range(volrange, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Start.Value + ConstantData.GetDouble(54)).Low;
            Error = false;
        }
    }
}
