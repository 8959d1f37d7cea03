/*
 * Runs a fixed sequence of battery-test processing steps on a BackgroundWorker thread and returns
 * itself as the worker result. The constructor creates one instance of each processor and attaches
 * StartWork to DoWork. RunWorkerAsync must be given a BatteryTestArgs, which StartWork stores in
 * Args before it enumerates the steps. Each step's Run receives the analyser, so a step can reach
 * the other processors and their results through the public properties. The extended steps run and
 * are listed for display only when Args.ExtendedDrop is set, and step failures are collected in
 * Errors rather than escaping the worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using BatteryTest.Analyser.Battery;
using BatteryTest.Analyser.Charging;
using BatteryTest.Analyser.ExtendedDrop;
using BatteryTest.Interfaces;
using MelnoZa.Common;
using Velbebex.Common;

namespace BatteryTest.Analyser
{
    public class BatteryTestAnalyser : BackgroundWorker
    {
        /// <summary>
        /// Null until StartWork assigns it. DisplayOrder and Processes both read Args.ExtendedDrop,
        /// so they need this set before they are enumerated that far.
        /// </summary>
        private BatteryTestArgs args;

        /// <summary>
        /// Each processor is created once in the constructor and reused. The same objects appear in
        /// the execution lists and the display lists, so results stored on a step during a run are
        /// what the display later shows.
        /// </summary>
        private readonly SignalsInitialProcessor signals;
        private readonly StateOfChargeProcessor stateOfChargeProcessor;
        private readonly CrankingTimesProcessor crankingTimesProcessor;
        private readonly InitialVoltageProcessor initialVoltageProcessor;
        private readonly LowestVoltageProcessor lowestVoltageProcessor;
        private readonly ChargingVoltageProcessor chargingVoltageProcessor;
        private readonly ChargingStatusProcessor chargingStatus;
        private readonly VoltageDropProcessor voltageDropProcessor;
        private readonly ChargingCurrentProcessor chargingCurrentProcessor;
        private readonly MaxCrankCurrentProcessor maxCrankCurrentProcessor;
        private readonly ChargingRippleProcessor chargingRippleProcessor;
        private readonly CrossingPointProcessor crossingPointProcessor;
        private readonly BatteryResistanceProcessor batteryResistanceProcessor;
        private readonly MotorResistanceProcessor motorResistanceProcessor;
        private readonly BatteryConditionProcessor batteryConditionProcessor;
        private readonly CapacityPeteProcessor capacityPeteProcessor;
        private readonly CapacityEricProcessor capacityEricProcessor;
        private readonly ExtraVoltagesProcessor extraVoltagesProcessor;
        private readonly PositivePathMaxVoltageDropProcessor positivePathDropProcessor;
        private readonly GroundPathMaxVoltageDropProcessor groundPathVoltageDropProcessor;
        private readonly StarterMotorMinVoltageProcessor starterMotorMinVoltageProcessor;
        private readonly PositivePathResistanceProcessor positivePathResistanceProcessor;
        private readonly StarterMotorTrueResistanceProcessor starterMotorTrueResistanceProcessor;
        private readonly GroundPathResistanceProcessor groundPathResistanceProcessor;
        /// <summary>
        /// Receives every exception a step throws during StartWork. Nothing in this class clears
        /// it, so a second run on the same analyser appends to the errors of the first.
        /// </summary>
        private readonly List<Exception> errors;

        public BatteryTestAnalyser()
        {
            signals = new SignalsInitialProcessor();
            stateOfChargeProcessor = new StateOfChargeProcessor();
            crankingTimesProcessor = new CrankingTimesProcessor();
            initialVoltageProcessor = new InitialVoltageProcessor();
            lowestVoltageProcessor = new LowestVoltageProcessor();
            chargingVoltageProcessor = new ChargingVoltageProcessor();
            chargingStatus = new ChargingStatusProcessor();
            voltageDropProcessor = new VoltageDropProcessor();
            chargingCurrentProcessor = new ChargingCurrentProcessor();
            maxCrankCurrentProcessor = new MaxCrankCurrentProcessor();
            chargingRippleProcessor = new ChargingRippleProcessor();
            crossingPointProcessor = new CrossingPointProcessor();
            batteryResistanceProcessor = new BatteryResistanceProcessor();
            motorResistanceProcessor = new MotorResistanceProcessor();
            batteryConditionProcessor = new BatteryConditionProcessor();
            capacityPeteProcessor = new CapacityPeteProcessor();
            capacityEricProcessor = new CapacityEricProcessor();
            extraVoltagesProcessor = new ExtraVoltagesProcessor();
            positivePathDropProcessor = new PositivePathMaxVoltageDropProcessor();
            groundPathVoltageDropProcessor = new GroundPathMaxVoltageDropProcessor();
            starterMotorMinVoltageProcessor = new StarterMotorMinVoltageProcessor();
            positivePathResistanceProcessor = new PositivePathResistanceProcessor();
            starterMotorTrueResistanceProcessor = new StarterMotorTrueResistanceProcessor();
            groundPathResistanceProcessor = new GroundPathResistanceProcessor();
            // StartWork becomes the DoWork handler, so RunWorkerAsync runs the whole pipeline on a
            // thread-pool thread.
            DoWork += StartWork;
            // This lets callers invoke CancelAsync without BackgroundWorker throwing
            // InvalidOperationException.
            WorkerSupportsCancellation = true;
            errors = new List<Exception>();
        }

        /// <summary>
        /// This makes a forms designer serialize the property's value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public BatteryTestArgs Args
        {
            get { return args; }
            set { args = value; }
        }

        /// <summary>
        /// These read-only properties are how steps, given the analyser in Run, reach one another.
        /// </summary>
        public SignalsInitialProcessor Signals
        {
            get { return signals; }
        }

        public StateOfChargeProcessor StateOfCharge
        {
            get { return stateOfChargeProcessor; }
        }

        public CrankingTimesProcessor CrankingTimes
        {
            get { return crankingTimesProcessor; }
        }

        public InitialVoltageProcessor InitialVoltage
        {
            get { return initialVoltageProcessor; }
        }

        public LowestVoltageProcessor LowestVoltage
        {
            get { return lowestVoltageProcessor; }
        }

        public ChargingVoltageProcessor ChargingVoltage
        {
            get { return chargingVoltageProcessor; }
        }

        public ChargingStatusProcessor ChargingStatus
        {
            get { return chargingStatus; }
        }

        public VoltageDropProcessor VoltageDrop
        {
            get { return voltageDropProcessor; }
        }

        public ChargingCurrentProcessor ChargingCurrent
        {
            get { return chargingCurrentProcessor; }
        }

        public MaxCrankCurrentProcessor MaximumCurrent
        {
            get { return maxCrankCurrentProcessor; }
        }

        public ChargingRippleProcessor ChargingRipple
        {
            get { return chargingRippleProcessor; }
        }

        public CrossingPointProcessor CrossingPoints
        {
            get { return crossingPointProcessor; }
        }

        public BatteryResistanceProcessor BatteryResistance
        {
            get { return batteryResistanceProcessor; }
        }

        public MotorResistanceProcessor MotorResistance
        {
            get { return motorResistanceProcessor; }
        }

        public BatteryConditionProcessor BatteryCondition
        {
            get { return batteryConditionProcessor; }
        }

        public CapacityPeteProcessor CapacityPete
        {
            get { return capacityPeteProcessor; }
        }

        public CapacityEricProcessor CapacityEric
        {
            get { return capacityEricProcessor; }
        }

        public ExtraVoltagesProcessor ExtraVoltages
        {
            get { return extraVoltagesProcessor; }
        }

        public PositivePathMaxVoltageDropProcessor PositivePathDrop
        {
            get { return positivePathDropProcessor; }
        }

        public GroundPathMaxVoltageDropProcessor GroundPathVoltageDrop
        {
            get { return groundPathVoltageDropProcessor; }
        }

        public StarterMotorMinVoltageProcessor StarterMotorMinVoltage
        {
            get { return starterMotorMinVoltageProcessor; }
        }

        public PositivePathResistanceProcessor PositivePathResistance
        {
            get { return positivePathResistanceProcessor; }
        }

        public StarterMotorTrueResistanceProcessor StarterMotorTrueResistance
        {
            get { return starterMotorTrueResistanceProcessor; }
        }

        public GroundPathResistanceProcessor GroundPathResistance
        {
            get { return groundPathResistanceProcessor; }
        }

        public List<Exception> Errors
        {
            get { return errors; }
        }

        /// <summary>
        /// This is presentation order, not execution order. It lists 14 steps and leaves out
        /// Signals, CrankingTimes and CrossingPoints, which still run in Processors but are not
        /// displayed. A new array is built on each read.
        /// </summary>
        public IEnumerable<IProcessingStep> StandardDisplay
        {
            get
            {
                return new IProcessingStep[]
                {
                    InitialVoltage,
                    StateOfCharge,
                    LowestVoltage,
                    VoltageDrop,
                    MaximumCurrent,
                    BatteryResistance,
                    CapacityPete,
                    CapacityEric,
                    BatteryCondition,
                    MotorResistance,
                    ChargingStatus,
                    ChargingVoltage,
                    ChargingRipple,
                    ChargingCurrent
                };
            }
        }

        /// <summary>
        /// Six extended results for display. ExtraVoltages runs in ExtendedProcessors but is not
        /// listed here, and StarterMotorTrueResistance comes last here, whereas
        /// GroundPathResistance runs last.
        /// </summary>
        public IEnumerable<IProcessingStep> ExtendedDisplay
        {
            get
            {
                return new IProcessingStep[]
                {
                    PositivePathDrop,
                    GroundPathVoltageDrop,
                    StarterMotorMinVoltage,
                    PositivePathResistance,
                    GroundPathResistance,
                    StarterMotorTrueResistance
                };
            }
        }

        /// <summary>
        /// This is a lazy iterator, so Args is only read when enumeration passes the 14 standard
        /// steps. It yields 14 steps, or 20 when ExtendedDrop is true.
        /// </summary>
        public IEnumerable<IProcessingStep> DisplayOrder
        {
            get
            {
                foreach (IProcessingStep step in StandardDisplay)
                {
                    yield return step;
                }

                // Args must be non-null here. Enumerating DisplayOrder before a run has set Args
                // throws at this point.
                if (Args.ExtendedDrop)
                {
                    foreach (IProcessingStep step in ExtendedDisplay)
                    {
                        yield return step;
                    }
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// These are the standard steps in the order StartWork runs them. This order, not
        /// StandardDisplay, decides which results already exist when each later step runs, with
        /// Signals and CrankingTimes first.
        /// </summary>
        private IEnumerable<IProcessingStep> Processors()
        {
            return new IProcessingStep[]
            {
                Signals,
                CrankingTimes,
                InitialVoltage,
                StateOfCharge,
                LowestVoltage,
                ChargingVoltage,
                ChargingStatus,
                VoltageDrop,
                MaximumCurrent,
                CrossingPoints,
                ChargingCurrent,
                ChargingRipple,
                MotorResistance,
                BatteryResistance,
                CapacityPete,
                CapacityEric,
                BatteryCondition,
            };
        }

        /// <summary>
        /// These run only after all 17 standard steps have finished, with ExtraVoltages first.
        /// </summary>
        private IEnumerable<IProcessingStep> ExtendedProcessors()
        {
            return new IProcessingStep[]
            {
                ExtraVoltages,
                PositivePathDrop,
                GroundPathVoltageDrop,
                StarterMotorMinVoltage,
                PositivePathResistance,
                StarterMotorTrueResistance,
                GroundPathResistance
            };
        }

        /// <summary>
        /// This yields the 17 standard steps, then the 7 extended ones when Args.ExtendedDrop is
        /// true, for 24 in all. Because it is lazy, the ExtendedDrop check happens after the
        /// standard steps have already run.
        /// </summary>
        private IEnumerable<IProcessingStep> Processes()
        {
            foreach (IProcessingStep step in Processors())
            {
                yield return step;
            }

            if (Args.ExtendedDrop)
            {
                foreach (IProcessingStep step in ExtendedProcessors())
                {
                    yield return step;
                }
            }
        }

        /// <summary>
        /// The catch below takes every exception type, which CA1031 would flag. Failures are logged
        /// and recorded here instead of leaving DoWork, where BackgroundWorker would place them in
        /// RunWorkerCompletedEventArgs.Error.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        void StartWork(object sender, DoWorkEventArgs e)
        {
            // The `as` cast gives null for any argument that is not a BatteryTestArgs, and
            // Processes then has no Args from which to read ExtendedDrop.
            Args = e.Argument as BatteryTestArgs;

            foreach (IProcessingStep step in Processes())
            {
                // The type name is taken before Run, so the log line can name the step that
                // failed.
                string getClassName = step.GetType().Name;

                try
                {
                    // Passing the analyser itself is how a step can read the arguments and the
                    // earlier steps' results.
                    step.Run(this);
                }
                catch (Exception ex)
                {
                    // The failing step's name is written first, then the exception details, and
                    // the exception is also kept in Errors for the caller.
                    Tracer.WriteInfo("BatteryTestAnalyser - Attempt to do step: " + getClassName + " failed.");

                    Tracer.WriteExceptionAsInfo(ex);
                    Errors.Add(ex);

                    // Only a UserException that is not a UserStopException lets the loop go on to
                    // the next step. Any other exception, or a UserStopException, ends the run and
                    // skips every remaining step. For example, a UserException from CapacityPete
                    // still lets CapacityEric and BatteryCondition run, while a
                    // NullReferenceException there stops before them.
                    if (!(ex is UserException) || ex is UserStopException)
                    {
                        break;
                    }
                }
            }

            // This is set even after a break, so RunWorkerCompleted always receives the analyser.
            // The handler must check Errors, because step failures never reach the worker's Error
            // property.
            e.Result = this;
        }

        #endregion
    }
}
