/*
 * Turns the measured battery resistance into a temperature-compensated cold cranking amps figure,
 * a percentage of the reference CCA from the arguments, and a formatted comment. It reads the
 * analyser's BatteryResistance step, so that step must already have run without error.
 */
using System;
using BatteryTest.Interfaces;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BatteryTest.Analyser.Battery
{
    public class CapacityEricProcessor : IValueStep, IStepDetails, IProcessingStep, ICommentedStep
    {

        #region Properties
        private int _Percentage;
        private string _Comment;
        public CapacityEricProcessor()
        {
            this._Error = true;
        }
        public int Percentage { get { return this._Percentage; } private set { this._Percentage = value; } }

        public string Comment { get { return this._Comment; } private set { this._Comment = value; } }

        private bool _Error;
        public bool Error { get { return this._Error; } private set { this._Error = value; } }

        public string Description { get { return global::BatteryTest.Properties.Resources.ResourceText082(); } }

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
                return ((int)(this.Value)).ToString() + " CCA";
            }
        }

        public ResultSection Section { get { return ResultSection.Summary; } }

        #endregion

        #region Public methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            if (analyzer.BatteryResistance.Error)
                return;

            double lut_min_voltage = analyzer.Args.BatteryType.StateOfChargeTable[analyzer.Args.BatteryType.StateOfChargeTable.Length - 1].Voltage;
            double compensate_to_temperature = analyzer.Args.BatteryRatingUnit.MinimumVoltage + 4.5;

            // Takes the voltage margin between the last state-of-charge table entry and the rating
            // unit's minimum voltage plus 4.5, scales it by system voltage over 12, and divides by
            // the resistance. For example, a 4.5 V margin on a 12 V system over 0.005 ohm gives
            // 900.
            double dropped_factor = (double)analyzer.Args.BatterySystemVoltage/12.0 * (lut_min_voltage - compensate_to_temperature) / analyzer.BatteryResistance.Value;
            this.Value = (int)Batteries.BatteryCompensate.CompensateCca(dropped_factor, analyzer.Args.CurrentTemperatureInDegreesCelsius);

            // The percentage is capped at 100: 540 against a reference of 600 gives 90, while 700
            // gives 100.
            double cranking_capacity_percentage = Math.Min(((this.Value / analyzer.Args.ReferenceCCA) * 100),100);


            // A negative compensated figure leaves Percentage and Comment unset and Error true,
            // although Value already holds the negative number.
            if (this.Value < 0)
            {
                return;
            }
            this.Percentage = (int)cranking_capacity_percentage;
            this.Comment = string.Format(global::BatteryTest.Properties.Resources.ResourceText094(), this.Percentage + " %", analyzer.Args.ReferenceCCA, analyzer.Args.BatteryRatingUnit);
            this.Error = false;

        }

        #endregion


    }
}
