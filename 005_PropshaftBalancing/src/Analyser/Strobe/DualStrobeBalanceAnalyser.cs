/*
 * Runs a strobe-referenced balancing sequence on two vibration channels that share one strobe
 * signal. DataReady turns each capture into a vector per channel and updates the live plot points.
 * While a step is running it also collects those vectors, and once the configured count is reached
 * it averages each channel and finishes the current step. The constructor queues either a single
 * calibration step or a five-step sequence, and each step is wired to its initialise, run,
 * finished and clear callbacks. Channel one uses the base class's calculator, results writer and
 * weight placement, while channel two uses calculatorC, resultsC and the second placement. Steps
 * must run in the order queued, because later steps read vectors stored by earlier ones.
 */
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Properties;
using PropshaftBalancing.WeightPlacement;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;

namespace PropshaftBalancing.Analyser.Strobe
{
    public sealed partial class DualStrobeBalanceAnalyser : StrobeBalanceAnalyser, IDualBalanceAnalyser
    {
        /// <summary>
        /// Results writer for the second channel, built with the magnitude-scaling results text;
        /// only the trial-2 step and the second channel's correction messages go through it.
        /// </summary>
        private readonly ResultsWriter resultsC;

        /// <summary>
        /// Second-channel calculator; its phase offset and scale are set in Trial2Finished, and
        /// every second-channel vector is plotted or scaled through it.
        /// </summary>
        private readonly StrobeWeightCalculator calculatorC;

        /// <summary>
        /// Second-channel average from the most recently completed capture set; DataReady
        /// overwrites it each time a step's captures are full.
        /// </summary>
        private Vector averageVector2;

        /// <summary>
        /// Reference average for channel two: the initial-run average (baseline for
        /// Trial2Finished), later replaced by the final-check average (baseline for
        /// VerificationFinished).
        /// </summary>
        private Vector previousAverageVector2;

        /// <summary>
        /// Angle returned by the second placement when its trial weight is positioned; it is fed to
        /// the second calibration in Trial2Finished.
        /// </summary>
        private double trialAngle2;

        private Vector trialVector;

        private Vector trialResultVector;

        /// <summary>
        /// First-channel correction, the scaled inverse of the initial vector; set in TrialFinished
        /// and reused by Trial2Finished for plotting and for calibrating the first placement.
        /// </summary>
        private Vector correctionVector;

        /// <summary>
        /// True when the first-channel correction is below InbalanceLowThresh; Trial2Finished reads
        /// it to show the within-tolerance message.
        /// </summary>
        private bool passMagnitudeCheck;

        /// <summary>
        /// Second-channel captures, added in lockstep with GetCapturedData so both lists always
        /// hold the same count; cleared after averaging.
        /// </summary>
        private readonly List<Vector> dataC = new List<Vector>();

        private Dictionary<BalancingVectorType, BalancingVector> _currentPhasePoints2;

        /// <summary>
        /// Captured before the first trial weight is removed so the wording still refers to the
        /// fitted weight; reused in Trial2Finished.
        /// </summary>
        private string removeTrialWeightText = string.Empty;

        private IWeightPlacement _weightPlacement2;

        /// <summary>
        /// Private so that construction goes through CreateInstance, which calls
        /// InstanceConstructionComplete only after this body has queued the steps.
        /// </summary>
        private DualStrobeBalanceAnalyser(Action<Action> invokeOnUiThreadFunction, IBalanceUIControl balanceUi,
            IBalanceConfig configuration, IWeightPlacement weightPlacement, IWeightPlacement weightPlacement2)
            : base(invokeOnUiThreadFunction, balanceUi, configuration, weightPlacement)
        {
            // Stored first because the WeightPlacementPoints2 getter reads the second placement's
            // Weights.
            SetWeightPlacement2(weightPlacement2);

            CurrentPhasePoints2 = new Dictionary<BalancingVectorType, BalancingVector>();
            // Discards any steps already queued, so only the steps added below remain.
            StepController.Clear();
            // Both casts require the configuration to implement IStrobeBalanceConfig; otherwise an
            // InvalidCastException is thrown here.
            calculatorC = new StrobeWeightCalculator((IStrobeBalanceConfig)configuration, ((IStrobeBalanceConfig)Config).LightPhaseOffset);
            // Replaces the base results writer with one titled with the dual-strobe results text.
            SetResultsWriter(new ResultsWriter(balanceUi, Resources.AverageDualStrobeResults));
            resultsC = new ResultsWriter(balanceUi, Resources.AverageMagScalingResults);
            // The setter ignores the assigned list and only raises a change notification; the
            // getter returns the second placement's Weights.
            WeightPlacementPoints2 = new List<WeightPlacementPoint>();

            // A calibration configuration gets only the calibration step and no balancing
            // sequence.
            if (configuration is CalibrateConfig)
            {
                AddCalibration();
                return;
            }

            AddFirstBalanceTest();
        }

        public static DualStrobeBalanceAnalyser CreateInstance(Action<Action> invokeOnUiThreadFunction, IBalanceUIControl balanceUi, IBalanceConfig configuration, IWeightPlacement weightPlacement, IWeightPlacement weightPlacement2)
        {
            var result = new DualStrobeBalanceAnalyser(invokeOnUiThreadFunction, balanceUi, configuration, weightPlacement, weightPlacement2);

            result.InstanceConstructionComplete();

            return result;
        }

        /// <summary>
        /// Plot points for the second channel keyed by vector type. Dictionary compares by
        /// reference, so only assigning a different dictionary raises a notification; adding or
        /// removing entries does not.
        /// </summary>
        public Dictionary<BalancingVectorType, BalancingVector> CurrentPhasePoints2
        {
            get { return _currentPhasePoints2; }
            set
            {
                if (Equals(value, _currentPhasePoints2))
                {
                    return;
                }

                _currentPhasePoints2 = value;
                OnPropertyChanged(StringLib.Get(38114));
            }
        }

        public List<WeightPlacementPoint> WeightPlacementPoints2
        {
            get { return GetWeightPlacement2().Weights; }
            set
            {
                OnPropertyChanged(StringLib.Get(38073));
            }
        }

        private IWeightPlacement GetWeightPlacement2()
        {
            return _weightPlacement2;
        }

        private void SetWeightPlacement2(IWeightPlacement weightPlacement)
        {
            _weightPlacement2 = weightPlacement;
        }

        /// <summary>
        /// Both channels are measured against the same strobe capture, so their phases share one
        /// reference.
        /// </summary>
        protected override void DataReady(SignalF vibration, SignalF vibration2, SignalF strobe)
        {
            Vector vector = CalculateVector(vibration, strobe);
            Vector vector2 = CalculateVector(vibration2, strobe);

            // If either channel yields no vector, both live measurement points are removed and RPM
            // and FFT are reset, so the display shows no stale reading.
            if (vector == null || vector2 == null)
            {
                CurrentRPM = 0;
                CurrentPhasePoints.Remove(BalancingVectorType.Measurement);
                FFTSignal = null;
                CurrentPhasePoints2.Remove(BalancingVectorType.Measurement);
                return;
            }

            // Live points are refreshed on every capture, even when no step is running.
            CurrentPhasePoints[BalancingVectorType.Measurement] = new BalancingVector(BalancingVectorType.Measurement, GetWeightCalculator().Transform(vector), false, null);
            CurrentPhasePoints2[BalancingVectorType.Measurement] = new BalancingVector(BalancingVectorType.Measurement, calculatorC.Transform(vector2), false, null);

            // Collecting stops once the set is full. With NumberOfCaptures zero, the count check
            // is already true, so the division below is never reached.
            if (!Running || !WithinRpmRange || GetCapturedData().Count >= Config.NumberOfCaptures)
            {
                return;
            }

            GetCapturedData().Add(vector);
            dataC.Add(vector2);
            // Integer division: with NumberOfCaptures 8 and 3 captured, 300 / 8 gives 37. It
            // reaches 100 exactly when the count equals NumberOfCaptures.
            PercentageComplete = GetCapturedData().Count * 100 / Config.NumberOfCaptures;

            if (PercentageComplete < 100)
            {
                return;
            }

            // Cleared before averaging so further captures are not added to this set.
            Running = false;

            // Both channels are averaged with the same statistic and parameter, so their results
            // are comparable.
            SetAverageVector(StrobeResultAverager.CalculatePhaseAndMagnitudeStatistic(GetCapturedData(), NumberLib.Double(35)));
            averageVector2 = StrobeResultAverager.CalculatePhaseAndMagnitudeStatistic(dataC, NumberLib.Double(35));

            string text = StepController?.CurrentStep?.Description;
            Tracer.WriteInfo($"{text}{StringLib.Get(37913)}{GetAverageVector()}{StringLib.Get(38003)}{averageVector2}", "", true, false, StringLib.Get(37894), StringLib.Get(37936), NumberLib.Int(96));

            // Buffers are emptied before the step finishes so the next step starts its count from
            // zero.
            GetCapturedData().Clear();
            dataC.Clear();

            StepController?.FinishStep();
        }

        /// <summary>
        /// Calibration is a single trial-weight step with no clear callback.
        /// </summary>
        private void AddCalibration()
        {
            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Resources.TrialWeightStep,
                InitialiseStep = CalibrationInitialise,
                RunStep = CalibrationRun,
                FinishedStep = CalibrationFinished
            });
        }

        /// <summary>
        /// Queued order is the run order: initial run, first-plane trial, second-plane trial, final
        /// check, verification. The last two have no initialise callback.
        /// </summary>
        private void AddFirstBalanceTest()
        {
            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Resources.InitialRunStep,
                InitialiseStep = InitialRunInitialise,
                RunStep = InitialRunRun,
                FinishedStep = InitialRunFinished,
                ClearResult = InitialRunClear
            });

            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = string.Concat(Resources.TrialWeightStep, StringLib.Get(43744)),
                InitialiseStep = TrialInitialise,
                RunStep = TrialRun,
                FinishedStep = TrialFinished,
                ClearResult = TrialClear
            });

            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = string.Concat(Resources.TrialWeightStep, StringLib.Get(43677)),
                InitialiseStep = Trial2Initialise,
                RunStep = Trial2Run,
                FinishedStep = Trial2Finished,
                ClearResult = Trial2Clear
            });

            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Resources.FinalCheckStep,
                RunStep = FinalCheckRun,
                FinishedStep = FinalCheckFinished,
                ClearResult = FinalCheckClear
            });

            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Resources.VerificationStep,
                RunStep = VerificationRun,
                FinishedStep = VerificationFinished,
                ClearResult = VerificationClear
            });
        }

        /// <summary>
        /// The trial weight is requested at angle zero; the angle the placement returns is what
        /// gets stored.
        /// </summary>
        private void CalibrationInitialise()
        {
            SetTrialAngle(WeightPlacement.SetTrialAngle(0.0));
            GetResultsWriter().ShowTrialWeightInstructions(WeightPlacement.GetTrialWeightText());
        }

        private void CalibrationRun()
        {
            GetResultsWriter().ShowTrialRunRunning();
            PercentageComplete = 0;
            Running = true;
        }

        /// <summary>
        /// Calibrates only the first-channel calculator. A zero reference vector means the whole
        /// averaged vector is treated as the effect of the trial weight at the stored angle.
        /// </summary>
        private bool CalibrationFinished()
        {
            GetWeightCalculator().CalculatePhaseOffsetAndScaledFactor(Vector.PolarVector(0.0, 0.0), GetAverageVector(), GetTrialAngle());
            ((CalibrateConfig)Config).Complete();
            return true;
        }

        private void InitialRunInitialise()
        {
            GetResultsWriter().ShowInitialRunInstructions(WeightPlacement);
        }

        private void InitialRunRun()
        {
            GetResultsWriter().ShowInitialRunRunning();
            Running = true;
            PercentageComplete = 0;
        }

        /// <summary>
        /// Stores both channels' baselines. previousAverageVector2 must be set here because
        /// Trial2Finished calibrates against it.
        /// </summary>
        private bool InitialRunFinished()
        {
            SetInitialVector(GetAverageVector());
            previousAverageVector2 = averageVector2;
            CurrentPhasePoints[BalancingVectorType.Initial] = new BalancingVector(BalancingVectorType.Initial, GetWeightCalculator().Transform(GetInitialVector()), false, null);
            CurrentPhasePoints2[BalancingVectorType.Initial] = new BalancingVector(BalancingVectorType.Initial, calculatorC.Transform(averageVector2), false, null);
            return true;
        }

        /// <summary>
        /// Resets both placements, since the trial steps position weights from the initial-run
        /// results.
        /// </summary>
        private void InitialRunClear()
        {
            PrintDataAvailable = false;
            CurrentPhasePoints.Remove(BalancingVectorType.Initial);
            CurrentPhasePoints2.Remove(BalancingVectorType.Initial);
            WeightPlacement.Reset();
            GetWeightPlacement2().Reset();
        }

        private void TrialInitialise()
        {
            // The trial angle follows the phase of the initial vector as scaled by the first
            // calculator's current calibration.
            SetTrialAngle(WeightPlacement.SetTrialAngle(GetWeightCalculator().TransformScaled(GetInitialVector()).Phase));
            GetResultsWriter().ShowTrialWeightInstructions(WeightPlacement.GetTrialWeightText());
        }

        private void TrialRun()
        {
            GetResultsWriter().ShowTrialRunRunning();
            Running = true;
            PercentageComplete = 0;
        }

        /// <summary>
        /// Calibrates the first-channel calculator from the initial average, the average with the
        /// trial weight fitted, and the trial angle. It then derives the correction as the scaled
        /// inverse of the initial vector. It returns false, leaving print data available, when the
        /// placement judges the correction too large.
        /// </summary>
        private bool TrialFinished()
        {
            GetWeightCalculator().CalculatePhaseOffsetAndScaledFactor(GetInitialVector(), GetAverageVector(), GetTrialAngle());

            trialVector = GetWeightCalculator().Transform(GetWeightCalculator().TrialVector);
            trialResultVector = GetWeightCalculator().Transform(GetAverageVector());
            correctionVector = GetWeightCalculator().TransformScaled(GetInitialVector().Invert());
            // For example, with a threshold of 5 and a correction magnitude of 3.2, the check
            // passes.
            passMagnitudeCheck = correctionVector.Magnitude < Config.InbalanceLowThresh;

            Tracer.WriteInfo($"{StringLib.Get(43674)}{correctionVector}", "", true, false, StringLib.Get(43707), StringLib.Get(43689), NumberLib.Int(97));

            // The text is read before RemoveTrial changes the placement's state.
            removeTrialWeightText = WeightPlacement.GetRemoveTrialWeightText();
            WeightPlacement.RemoveTrial();

            if (WeightPlacement.IsFinalImbalanceTooHigh(correctionVector.Magnitude))
            {
                GetResultsWriter().ShowImbalanceTooHigh(WeightPlacement.FormatImbalance(correctionVector.Magnitude));
                PrintDataAvailable = true;
                return false;
            }

            GetResultsWriter().ShowCorrectionWeight(removeTrialWeightText, WeightPlacement.FormatImbalance(correctionVector.Magnitude), WeightPlacement.WeightPlacementDescription);
            return true;
        }

        /// <summary>
        /// Removes only first-channel trial-related points; the Initial point is left as plotted.
        /// </summary>
        private void TrialClear()
        {
            PrintDataAvailable = false;
            CurrentPhasePoints.Remove(BalancingVectorType.Trial);
            CurrentPhasePoints.Remove(BalancingVectorType.TrialResult);
            CurrentPhasePoints.Remove(BalancingVectorType.Correction);
        }

        private void Trial2Initialise()
        {
            // The trial angle comes from the initial vector's phase after transformation by the
            // second calculator.
            trialAngle2 = GetWeightPlacement2().SetTrialAngle(calculatorC.TransformScaled(GetInitialVector()).Phase);
            resultsC.ShowTrialWeightInstructions(GetWeightPlacement2().GetTrialWeightText());
        }

        private void Trial2Run()
        {
            resultsC.ShowTrialRunRunning();
            PercentageComplete = 0;
            Running = true;
        }

        private bool Trial2Finished()
        {
            // Calibrates the second calculator from channel two's initial-run average, its average
            // with the second trial weight fitted, and trialAngle2.
            calculatorC.CalculatePhaseOffsetAndScaledFactor(previousAverageVector2, averageVector2, trialAngle2);

            Vector correctionVector2 = calculatorC.TransformScaled(previousAverageVector2.Invert());
            Tracer.WriteInfo($"{StringLib.Get(43842)}{correctionVector2}", "", true, false, StringLib.Get(44013), StringLib.Get(43931), NumberLib.Int(98));

            // The deferred first-channel result is reported here if its correction was already
            // within tolerance.
            if (passMagnitudeCheck)
            {
                GetResultsWriter().ShowImbalanceWithinTolerance(WeightPlacement.FormatImbalance(correctionVector.Magnitude), WeightPlacement.FormatImbalanceNoScale(Config.InbalanceLowThresh), removeTrialWeightText, WeightPlacement.WeightPlacementDescription);
            }

            WeightPlacement.SetCalibrationVector(correctionVector);
            // The Initial point is replaced by the inverse of the correction, so the initial and
            // correction points plot opposite each other with the imbalance as a label.
            CurrentPhasePoints[BalancingVectorType.Initial] = new BalancingVector(BalancingVectorType.Initial, correctionVector.Invert(), true, WeightPlacement.FormatImbalance(correctionVector.Magnitude));
            CurrentPhasePoints[BalancingVectorType.Correction] = new BalancingVector(BalancingVectorType.Correction, correctionVector, true, WeightPlacement.FormatImbalance(correctionVector.Magnitude));

            GetWeightPlacement2().SetCalibrationVector(correctionVector2);
            CurrentPhasePoints2[BalancingVectorType.Initial] = new BalancingVector(BalancingVectorType.Initial, correctionVector2.Invert(), true, WeightPlacement.FormatImbalance(correctionVector2.Magnitude));
            CurrentPhasePoints2[BalancingVectorType.Correction] = new BalancingVector(BalancingVectorType.Correction, correctionVector2, true, WeightPlacement.FormatImbalance(correctionVector2.Magnitude));

            // Read before RemoveTrial, as with the first plane.
            string removeTrialWeightText2 = GetWeightPlacement2().GetRemoveTrialWeightText();
            GetWeightPlacement2().RemoveTrial();

            // A correction judged too high ends the step unsuccessfully before any correction
            // weight is shown.
            if (WeightPlacement.IsFinalImbalanceTooHigh(correctionVector2.Magnitude))
            {
                resultsC.ShowImbalanceTooHigh(WeightPlacement.FormatImbalance(correctionVector2.Magnitude));
                PrintDataAvailable = true;
                return false;
            }

            // A correction judged too low shows the within-tolerance message, and the correction
            // weight is still shown afterwards.
            if (WeightPlacement.IsFinalImbalanceTooLow(correctionVector2.Magnitude))
            {
                resultsC.ShowImbalanceWithinTolerance(GetWeightPlacement2().FormatImbalance(correctionVector2.Magnitude), GetWeightPlacement2().FormatImbalanceNoScale(Config.InbalanceLowThresh), removeTrialWeightText2, GetWeightPlacement2().WeightPlacementDescription);
            }

            resultsC.ShowCorrectionWeight(removeTrialWeightText2, GetWeightPlacement2().FormatImbalance(correctionVector2.Magnitude), GetWeightPlacement2().WeightPlacementDescription);
            return true;
        }

        private void Trial2Clear()
        {
            PrintDataAvailable = false;
            CurrentPhasePoints2.Remove(BalancingVectorType.TrialResult);
            CurrentPhasePoints2.Remove(BalancingVectorType.Correction);
            CurrentPhasePoints2.Remove(BalancingVectorType.Trial);
        }

        private void FinalCheckRun()
        {
            GetResultsWriter().ShowFinalCheckRunning();
            PercentageComplete = 0;
            Running = true;
        }

        /// <summary>
        /// Stores the final averages. previousAverageVector2 is overwritten with the final-check
        /// average, so verification compares against this run rather than the initial one.
        /// </summary>
        private bool FinalCheckFinished()
        {
            SetFinalVector(GetAverageVector());
            previousAverageVector2 = averageVector2;

            CurrentPhasePoints[BalancingVectorType.Final] = new BalancingVector(BalancingVectorType.Final, GetWeightCalculator().Transform(GetAverageVector()), false, null);
            CurrentPhasePoints2[BalancingVectorType.Final] = new BalancingVector(BalancingVectorType.Final, calculatorC.Transform(averageVector2), false, null);

            // Magnitudes are taken from the scaled transforms, the same units the thresholds and
            // FormatImbalance use.
            double imbalance = GetWeightCalculator().TransformScaled(GetAverageVector()).Magnitude;
            double imbalance2 = calculatorC.TransformScaled(averageVector2).Magnitude;

            Tracer.WriteInfo($"{StringLib.Get(43049)}{GetAverageVector()}{StringLib.Get(43519)}{imbalance}", "", true, false, StringLib.Get(43187), StringLib.Get(43169), NumberLib.Int(100));
            Tracer.WriteInfo($"{StringLib.Get(43016)}{averageVector2}{StringLib.Get(43519)}{imbalance2}", "", true, false, StringLib.Get(43187), StringLib.Get(43169), NumberLib.Int(101));

            // Balance is declared if either channel is below its low threshold, with channel one
            // checked first; returning false leaves the step unsuccessful.
            if (WeightPlacement.IsFinalImbalanceTooLow(imbalance))
            {
                GetResultsWriter().ShowBalanced(WeightPlacement.FormatImbalance(imbalance), WeightPlacement.FormatImbalanceNoScale(Config.InbalanceLowThresh));
                Tracer.WriteInfo(Resources.BalanceAchieved, "", true, false, StringLib.Get(43187), StringLib.Get(43169), NumberLib.Int(102));
                PrintDataAvailable = true;
                return true;
            }

            if (GetWeightPlacement2().IsFinalImbalanceTooLow(imbalance2))
            {
                GetResultsWriter().ShowBalanced(GetWeightPlacement2().FormatImbalance(imbalance2), GetWeightPlacement2().FormatImbalanceNoScale(Config.InbalanceLowThresh));
                PrintDataAvailable = true;
                Tracer.WriteInfo(Resources.BalanceAchieved, "", true, false, StringLib.Get(43187), StringLib.Get(43169), NumberLib.Int(103));
                return true;
            }

            Tracer.WriteInfo(Resources.BalanceNotAchieved, "", true, false, StringLib.Get(43187), StringLib.Get(43169), NumberLib.Int(104));
            GetResultsWriter().ShowNotBalanced(WeightPlacement.FormatImbalance(imbalance2));
            GetResultsWriter().ShowNotBalanced(WeightPlacement.FormatImbalance(imbalance));
            return false;
        }

        private void FinalCheckClear()
        {
            PrintDataAvailable = false;
            CurrentPhasePoints.Remove(BalancingVectorType.Final);
            CurrentPhasePoints2.Remove(BalancingVectorType.Final);
        }

        private void VerificationRun()
        {
            GetResultsWriter().ShowVerificationRunning();
            Running = true;
            PercentageComplete = 0;
        }

        /// <summary>
        /// Change is the earlier magnitude minus the current one, so a positive value is a
        /// reduction. For example, a final 4.0 and current 2.5 give 1.5, and the flag passed
        /// (change below zero) is false.
        /// </summary>
        private bool VerificationFinished()
        {
            Vector current = GetWeightCalculator().TransformScaled(GetAverageVector());
            CurrentPhasePoints[BalancingVectorType.Verification] = new BalancingVector(BalancingVectorType.Verification, GetWeightCalculator().Transform(GetAverageVector()), false, null);

            Vector current2 = calculatorC.TransformScaled(averageVector2);
            CurrentPhasePoints2[BalancingVectorType.Verification] = new BalancingVector(BalancingVectorType.Verification, calculatorC.Transform(averageVector2), false, null);

            Vector finalVector = GetWeightCalculator().TransformScaled(GetFinalVector());
            Vector previous2 = calculatorC.TransformScaled(previousAverageVector2);
            double change = finalVector.Magnitude - current.Magnitude;
            double change2 = previous2.Magnitude - current2.Magnitude;

            Tracer.WriteInfo($"{StringLib.Get(44544)}{current}", "", true, false, StringLib.Get(44769), StringLib.Get(44687), NumberLib.Int(105));
            Tracer.WriteInfo($"{StringLib.Get(44654)}{change}", "", true, false, StringLib.Get(44769), StringLib.Get(44687), NumberLib.Int(106));
            Tracer.WriteInfo($"{StringLib.Get(44642)}{current2}", "", true, false, StringLib.Get(44769), StringLib.Get(44687), NumberLib.Int(108));
            Tracer.WriteInfo($"{StringLib.Get(44654)}{change2}", "", true, false, StringLib.Get(44769), StringLib.Get(44687), NumberLib.Int(109));

            // The absolute change is displayed and the sign travels separately as the boolean
            // flag.
            GetResultsWriter().ShowImbalanceChange(string.Empty, WeightPlacement.FormatImbalance(Math.Abs(change)), change < 0.0);
            GetResultsWriter().ShowImbalanceChange(string.Empty, GetWeightPlacement2().FormatImbalance(Math.Abs(change2)), change2 < 0.0);
            return true;
        }

        /// <summary>
        /// Removes only the verification points, leaving the earlier steps' points plotted.
        /// </summary>
        private void VerificationClear()
        {
            CurrentPhasePoints.Remove(BalancingVectorType.Verification);
            CurrentPhasePoints2.Remove(BalancingVectorType.Verification);
        }
    }
}
