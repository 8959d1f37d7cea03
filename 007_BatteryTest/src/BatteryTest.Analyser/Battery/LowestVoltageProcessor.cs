/*
 * Finds the lowest battery voltage around cranking from the low-pass voltage signal and grades it
 * against limits scaled by the system voltage.
 */
using System;
using System.Collections.Generic;
using BatteryTest.Interfaces;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Measurements;

namespace BatteryTest.Analyser.Battery
{
    public class LowestVoltageProcessor : IValueStep, IStepDetails, IProcessingStep, IResultProvider
    {
        private bool _Error;
        public LowestVoltageProcessor()
        {
            this._Error = true;
        }
        public bool Error { get { return this._Error; } private set { this._Error = value; } }

        public string Description { get { return global::BatteryTest.Properties.Resources.ResourceText044(); } }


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
                    EngineeringUnit.Volts).ToString(2);
            }
        }

        public ResultSection Section { get { return ResultSection.Summary; } }

        private TestResult _Result;
        public TestResult Result
        {
            get { return this._Result; }
            private set { this._Result = value; }
        }
        public void Run(BatteryTestAnalyser analyzer)
        {
            // Without the low-pass voltage signal, Run returns with Error still true and Result at
            // its default.
            if (analyzer.Signals.BatteryVoltageLP == null)
                return;

            // When no crank start was found, the signal is cut into four blocks of Length/4
            // samples each, and the smallest block average becomes Value; with 1003 samples each
            // block has 250 and the last 3 samples are not read. Otherwise Value is the minimum
            // within 1.5 either side of the crank start.
            if (analyzer.CrankingTimes.Start == null)
            {
                int offset = 0;
                int nsamples = analyzer.Signals.BatteryVoltageLP.Length/4;
                List<double> sample_mins = new List<double>(4);

                for (int i = 0; i < 4; i++)
                {

                    double sum = 0.0;
                    for (int y = 0; y < nsamples; y++)
                        sum += analyzer.Signals.BatteryVoltageLP.Data[offset++];

                    sample_mins.Add(sum / nsamples);
                }

                this.Value = ArrayTools.Min(sample_mins.ToArray());
            }
            else
                this.Value = TurningPoints.FindMinimum(analyzer.Signals.BatteryVoltageLP, analyzer.CrankingTimes.Start.Value - 1.5, analyzer.CrankingTimes.Start.Value + 1.5).Y;

            this.Result = TestResult.Good;

            // The limits scale with system voltage over 12. A 12 volt system is Bad below 9.0 and
            // Marginal below 10.0; a 24 volt system is Bad below 18 and Marginal below 20.
            if (this.Value < 9.0 * (double)analyzer.Args.BatterySystemVoltage/12.0)
                this.Result = TestResult.Bad;
            else if (this.Value < 10.0 * (double)analyzer.Args.BatterySystemVoltage/12.0)
                this.Result = TestResult.Marginal;

            this.Error = false;

        }


    }
}
