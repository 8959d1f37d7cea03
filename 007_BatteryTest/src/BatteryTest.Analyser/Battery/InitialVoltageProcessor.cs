/*
 * Measures the battery's resting voltage before cranking as an average of the raw voltage signal,
 * shown in volts in the summary.
 */
using System;
using BatteryTest.Interfaces;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Signals;

namespace BatteryTest.Analyser.Battery
{
    public class InitialVoltageProcessor : IValueStep, IStepDetails, IProcessingStep
    {

        #region Properties


        private bool _Error;
        public InitialVoltageProcessor()
        {
            this._Error = true;
        }
        public bool Error { get { return this._Error; } private set { this._Error = value; } }

        public string Description { get { return global::BatteryTest.Properties.Resources.ResourceText042(); } }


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
                return new EngineeringNumber(Convert.ToSingle(this.Value), EngineeringUnit.Volts).ToString(2);
            }
        }

        public ResultSection Section { get { return ResultSection.Summary; } }

        #endregion

        #region Public methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            // Without a voltage signal, Run returns with Error still true and Value unset.
            if (analyzer.Signals.BatteryVoltage == null)
                return;
             

            // When no crank start was detected, the average is taken over the data of a SignalF
            // built from the voltage signal with arguments 0 and 1.
            if (analyzer.CrankingTimes.Start == null)
                this.Value = ArrayTools.Average(new SignalF(analyzer.Signals.BatteryVoltage, 0, 1).Data);
            else
                this.Value = Signal.Average(analyzer.Signals.BatteryVoltage, analyzer.Signals.BatteryVoltage.RangeX.Low, Math.Max(analyzer.CrankingTimes.Start.Value - 2.5, analyzer.Signals.BatteryVoltage.RangeX.Low));
            this.Error = false;
             


        }

        #endregion


    }
}
