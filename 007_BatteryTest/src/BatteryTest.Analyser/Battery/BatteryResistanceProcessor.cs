/*
 * Estimates the battery's internal resistance during cranking and grades it Good, Marginal or Bad
 * for the summary. Each sample's resistance is the drop from the analyser's InitialVoltage value
 * to the low-pass voltage, divided by the low-pass current. The lowest resistance in a short
 * window after cranking starts becomes Value. The InitialVoltage step and both cranking times must
 * be set before Run.
 */
using System;
using BatteryTest.Interfaces;
using Velbebex.Common;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BatteryTest.Analyser.Battery
{
    public class BatteryResistanceProcessor : IValueStep, IStepDetails, IProcessingStep, IResultProvider
    {

        #region Properties


        private TestResult _Result;
        public TestResult Result
        {
            get { return this._Result; }
            private set { this._Result = value; }
        }
        private bool _Error;
        public BatteryResistanceProcessor()
        {
            this._Error = true;
        }
        public bool Error { get { return this._Error; } private set { this._Error = value; } }

        public string Description { get { return global::BatteryTest.Properties.Resources.ResourceText043(); } }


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
                return new EngineeringNumber(
                          Convert.ToSingle(this.Value),
                          EngineeringUnit.Ohms)
                          .ToString(2);
            }
        }

        public ResultSection Section { get { return ResultSection.Summary; } }

        #endregion

        #region Public methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            // If any input is missing, Run returns with Error still true and Value unchanged.
            if (analyzer.InitialVoltage.Error || analyzer.Signals.BatteryVoltageLP == null || analyzer.Signals.BatteryCurrentLP == null || analyzer.CrankingTimes.Start == null || analyzer.CrankingTimes.Stop == null)
                return;

            SignalF inititial_resistance = (analyzer.InitialVoltage.Value - analyzer.Signals.BatteryVoltageLP) / analyzer.Signals.BatteryCurrentLP;

            // Only 12 and 24 volt systems set Value. For any other system voltage both cases are
            // skipped and the grading below runs on Value as it stood, which is 0 on a fresh
            // instance and grades Bad.
            switch ((int)analyzer.Args.BatterySystemVoltage)
            {
                case 12:
                    // The window ends 2.5 after the start or 0.1 before the stop, whichever comes
                    // first; a crank lasting 1.8 gives a window from the start to start plus 1.7.
                    this.Value = SignalF.Range(inititial_resistance, analyzer.CrankingTimes.Start.Value, Math.Min(analyzer.CrankingTimes.Start.Value + 2.5, analyzer.CrankingTimes.Stop.Value - 0.1)).Low;
                    break;
                case 24:
                    this.Value = SignalF.Range(inititial_resistance, analyzer.CrankingTimes.Start.Value, analyzer.CrankingTimes.Start.Value + 1.5).Low;
                    // The 24 volt figure is halved, so 0.004 becomes 0.002 and is graded on the
                    // same scale as a 12 volt battery.
                    this.Value = this.Value / 2.0;
                    break;
            }
            // For example, 0.0018 grades Good and 0.004 grades Marginal. A value of 0.0005 or less
            // grades Bad, and so does 0.0099 or more.
            if (this.Value > 0.0005 && this.Value < 0.0025)
                this.Result = TestResult.Good;
            else if (this.Value >= 0.0025 && this.Value < 0.0099)
                this.Result = TestResult.Marginal;
            else
                this.Result = TestResult.Bad;

            this.Error = false;


        }

        #endregion


    }
}
