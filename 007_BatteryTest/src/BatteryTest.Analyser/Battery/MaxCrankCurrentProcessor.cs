/*
 * Reports the high end of the low-pass battery current signal's Y range as the maximum cranking
 * current and grades it for the summary.
 */
using System;
using BatteryTest.Interfaces;
using Velbebex.Common;
using BrivaVik.Signals;

namespace BatteryTest.Analyser.Battery
{

    
    public class MaxCrankCurrentProcessor : IValueStep, IStepDetails, IProcessingStep, IResultProvider
    {
        #region Properties
        private TestResult _Result;
        public TestResult Result
        {
            get { return this._Result; }
            private set { this._Result = value; }
        }
        private bool _Error;
        /// <summary>
        /// Error starts true and is cleared only at the end of Run, so callers can tell when the
        /// step was skipped.
        /// </summary>
        public MaxCrankCurrentProcessor()
        {
            this._Error = true;
        }
        public bool Error { get { return this._Error; } private set { this._Error = value; } }

        public string Description { get { return global::BatteryTest.Properties.Resources.ResourceText045(); } }

        private double _Value;
        public double Value
        {
            get { return this._Value; }
            private set { this._Value = value; }
        }

        public string StringValue
        {
            get
            {
                EngineeringNumber amps = new EngineeringNumber(Convert.ToSingle(this.Value), EngineeringUnit.Amps);
                return amps.ToString(3);
            }
        }

        public ResultSection Section { get { return ResultSection.Summary; } }

        #endregion

        #region Public methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            // Without the current signal, Run returns with Error still true and Value and Result
            // at their defaults.
            if (analyzer.Signals.BatteryCurrentLP == null)
                return;

            

            this.Value = analyzer.Signals.BatteryCurrentLP.RangeY.High;

            // A value under 100 grades Bad and 150 grades Good. A value of 290 or more grades
            // Marginal, and so does exactly 100, because it passes neither of the first two tests.
            if (this.Value < 100)
                this.Result = TestResult.Bad;
            else if (this.Value > 100 && this.Value < 290.0 )
                this.Result = TestResult.Good;
            else
                this.Result = TestResult.Marginal;

            this.Error = false;

        }
        #endregion

    }
}
