using System;
using System.Linq;
using System.Text;
using BrivaVik.Ranges;
using BatteryTest.Interfaces;

namespace BatteryTest.Analyser.Charging
{
    /// <summary>
    /// The charging status processor.
    /// </summary>
    public class ChargingStatusProcessor : IEnumStep<ChargingStatus>, IEnumResult, IStepDetails, IProcessingStep, IResultProvider
    {
        /// <summary>
        /// Error starts true, so the result stays invalid until Run completes.
        /// </summary>
        public ChargingStatusProcessor() { this.Error = true; }

        private ChargingStatus _status;
        /// <summary>
        /// The assesed result for the charging status.
        /// </summary>
        public ChargingStatus EnumValue
        {
            get { return _status; }
            private set { _status = value; }
        }

        private bool _error;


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
            get { return Properties.Resources.ResourceText056(); }
        }

        /// <summary>
        /// Gets the section under which this test will output/show its results.
        /// </summary>
        public ResultSection Section
        {
            get { return (ResultSection)ConstantData.GetInt(2); }
        }

        private string _stringStatus;
        /// <summary>
        /// Gets the result in its string representation.
        /// </summary>
        public string StringValue
        {
            get { return _stringStatus; }
            private set { _stringStatus = value; }
        }

        private TestResult _result;
        /// <summary>
        /// The assesed test result for the charging status.
        /// </summary>
        public TestResult Result
        {
            get { return _result; }
            private set { _result = value; }
        }

        /// <summary>
        /// The deviation is rounded to 0.1 first, then its ratio is scaled by
        /// ConstantData.GetDouble(19) and rounded with Math.Round's default to-even rule. A product
        /// of 2.5 becomes 2, not 3.
        /// </summary>
        public static Double CalculateChargingStatus(Double actualCellChargeVoltage)
        {
            return Math.Round(GetActualToNominalCellChargeDeviationRatio(GetActualToNominalCellChargeDeviation(actualCellChargeVoltage)) * ConstantData.GetDouble(19), 0);
        }

        public static Double GetActualToNominalCellChargeDeviation(Double actualCellChargeVoltage)
        {
            // Rounding to one decimal makes small deviations count as zero; for example, 0.04
            // becomes 0.0.
            return Math.Round(actualCellChargeVoltage - ConstantData.GetDouble(25), 1);
        }

        public static Double GetActualToNominalCellChargeDeviationRatio(Double actualToNominalCellChargeDeviation)
        {
            return (actualToNominalCellChargeDeviation / ConstantData.GetDouble(15));
        }

        /// <summary>
        /// Runs this processor.
        /// </summary>
        /// <param name="analyzer">The analyser holding the results to operate on.</param>
        public void Run(BatteryTestAnalyser analyzer)
        {
            /* take result from charging voltage */
            if (analyzer.ChargingVoltage.Error) return;

            // This is reached only when ChargingVoltage succeeded, so that step must run before
            // this one. The voltage is rounded to 0.1 before the per-cell division, so 14.46 is
            // treated as 14.5. The enum's underlying integer serves as the system voltage.
            double actualCellChargeVoltage = Math.Round(analyzer.ChargingVoltage.Value, 1) / ((int)analyzer.Args.BatterySystemVoltage / ConstantData.GetDouble(9));

            // This temperature-dependent limit must match the copy in ChargingVoltageProcessor.
            // Otherwise the two steps can classify the same voltage differently.
            double maximumAllowedChargingVoltage = ConstantData.GetDouble(62) * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, ConstantData.GetDouble(12)) - ConstantData.GetDouble(63) * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, ConstantData.GetDouble(59)) + ConstantData.GetDouble(64) * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, ConstantData.GetDouble(9)) - ConstantData.GetDouble(65) * analyzer.Args.CurrentTemperatureInDegreesCelsius + ConstantData.GetDouble(66);

            // The upper limit is tested before the lower bound, so a value failing both is
            // reported as over the limit.
            if (actualCellChargeVoltage > maximumAllowedChargingVoltage)
            {
                Result = (TestResult)ConstantData.GetInt(1);
                EnumValue = (ChargingStatus)ConstantData.GetInt(2);
                StringValue = Properties.Resources.ResourceText059();
            }
            else if (actualCellChargeVoltage < ConstantData.GetDouble(25))
            {
                EnumValue = (ChargingStatus)ConstantData.GetInt(1);
                Result = (TestResult)ConstantData.GetInt(2);
                StringValue = Properties.Resources.ResourceText046();
            }
            else
            {
                // This branch assigns no StringValue; the text is built below.
                EnumValue = (ChargingStatus)ConstantData.GetInt(0);
                Result = (TestResult)ConstantData.GetInt(0);
            }

            // The formatted text is produced only when EnumValue's underlying value is zero. The
            // other branches keep the resource text set above.
            if (EnumValue == 0)
                StringValue = string.Format(Properties.Resources.ResourceText083() + EmbeddedStrings.GetString(897), CalculateChargingStatus(actualCellChargeVoltage));

            Error = false;
        }
    }
}
