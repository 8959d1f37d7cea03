/*
 * Grades the battery as Replace, Marginal or Good from the capacity percentage of the analyser's
 * CapacityPete step and from the analyser's StateOfCharge value. It exposes the grade four ways
 * for the summary section: an enum, a localized label, a TestResult and a localized comment. Run
 * reads the CapacityPete step, so that step must already have produced its result, and an error
 * there leaves this step untouched.
 */
using BatteryTest.Interfaces;
using Velbebex.Common;

namespace BatteryTest.Analyser.Battery
{
    public class BatteryConditionProcessor : IEnumStep<BatteryCondition>, IEnumResult, IStepDetails, IProcessingStep, IResultProvider, ICommentedStep
    {

        #region Properties

        private string _Comment;
        private bool _Error;
        /// <summary>
        /// Error starts true so that a step whose Run returned early, or was never called, reports
        /// as failed; only a full pass through Run clears it.
        /// </summary>
        public BatteryConditionProcessor()
        {
            this._Error = true;
        }
        public string Comment { get { return this._Comment; } private set { this._Comment = value; } }

        public bool Error { get { return this._Error; } private set { this._Error = value; } }

        public string Description { get { return global::BatteryTest.Properties.Resources.ResourceText037(); } }

        private BatteryCondition _EnumValue;
        public BatteryCondition EnumValue
        {
            get { return this._EnumValue; }
            private set { this._EnumValue = value; }
        }

        public ResultSection Section { get { return ResultSection.Summary; } }

        private string _StringValue;
        public string StringValue
        {
            get { return this._StringValue; }
            private set { this._StringValue = value; }
        }

        private TestResult _Result;
        public TestResult Result
        {
            get { return this._Result; }
            private set { this._Result = value; }
        }
        #endregion

        #region Public methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            // When the capacity step failed, grading is skipped: EnumValue, StringValue, Result
            // and Comment keep their defaults and Error stays true.
            if (analyzer.CapacityPete.Error)
                return;

            // The tests run in order and the first match wins, so 45 % gives Replace and 55 %
            // gives Marginal whatever the state of charge is.
            if (analyzer.CapacityPete.Percentage < 50)
            {


                this.EnumValue = BatteryCondition.Replace;
                this.StringValue = global::BatteryTest.Properties.Resources.ResourceText027();
                this.Result = TestResult.Bad;
                this.Comment = global::BatteryTest.Properties.Resources.ResourceText028();

            }
            else if (analyzer.CapacityPete.Percentage < 60)
            {
                this.EnumValue = BatteryCondition.Marginal;
                this.StringValue = global::BatteryTest.Properties.Resources.ResourceText025();
                this.Result = TestResult.Marginal;
                this.Comment = global::BatteryTest.Properties.Resources.ResourceText026();
            }
            else if (analyzer.StateOfCharge.Value * 10 < 100.00-33.0)
            {
                // This branch is reached only with at least 60 % capacity. A StateOfCharge.Value
                // of 6.5 gives 65, under the 67 limit, so a battery with good capacity still
                // grades Marginal when its charge is low; 7.0 gives 70 and falls through to Good.
                this.EnumValue = BatteryCondition.Marginal;
                this.StringValue = global::BatteryTest.Properties.Resources.ResourceText025();
                this.Result = TestResult.Marginal;
                this.Comment = global::BatteryTest.Properties.Resources.ResourceText026();
            }
            else
            {
                this.EnumValue = BatteryCondition.Good;
                this.StringValue = global::BatteryTest.Properties.Resources.ResourceText023();
                this.Result = TestResult.Good;
                this.Comment = global::BatteryTest.Properties.Resources.ResourceText024();
            }

            this.Error = false;

        }

        #endregion



    }
}
