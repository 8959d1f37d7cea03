/*
 * Runs a propshaft balancing procedure that has no phase reference. The constructor adds the steps
 * to StepController in this order: an initial run, three trial-weight runs, a final check and a
 * verification run, each built from initialise, run, finish and clear delegates. The finish
 * delegates read currentAmplitude. The baseline and the three trial amplitudes go to
 * ThreePointCalibration, which returns an imbalance vector and a scale factor that later steps use
 * to turn amplitudes into imbalance. Static helpers check that the trigger RPM is steady and
 * locate the strobe's spectral peak, Analyse reads the vibration magnitude at that peak, and
 * PrintResult packages the stored vectors.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using Velbebex.Automotive.DSP;
using PropshaftBalancing.WeightPlacement;
using PropshaftBalancing.Device;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Printing;
using Velbebex.Common;
using PropshaftBalancing.Core;
using Velbebex.Devices;
using Velbebex.Interfaces;
using Velbebex.Interfaces.Performance;

namespace PropshaftBalancing.Analyser.NoPhase
{
    public partial class NoPhaseBalanceAnalyser : BaseBalanceAnalyser
    {
        /// <summary>
        /// Prompt helper bound to balanceUi; every step shows its instructions through it.
        /// </summary>
        private readonly BalancePrompts noPhaseControl;
        private readonly List<double> amplitudes = new List<double>();
        /// <summary>
        /// Amplitude of the latest measurement, read by each step's FinishedStep delegate.
        /// </summary>
        private double currentAmplitude;
        /// <summary>
        /// Amplitude captured at the end of the initial run, before any trial weight is fitted; the
        /// first input to the three-point calculation.
        /// </summary>
        private double baselineAmplitude;
        /// <summary>
        /// One slot per trial angle; the trial step with index i fills slot i.
        /// </summary>
        private readonly double[] trialAmplitudes = new double[3];
        /// <summary>
        /// Converts a raw amplitude into an imbalance magnitude. It is reset to ax.anf(15) when the
        /// initial or a trial run starts, and replaced by CalcMagnitude's out value after the third
        /// trial.
        /// </summary>
        private double scaleFactor = ax.anf(15);
        /// <summary>
        /// Compared against the configured window in WithinRpmRange.
        /// </summary>
        int currentRpm;
        /// <summary>
        /// Gates PrintResult; set once an imbalance result exists and cleared by the ClearResult
        /// delegates.
        /// </summary>
        bool hasPrintData;
        /// <summary>
        /// Result of the three-point calculation; null until the third trial step finishes.
        /// </summary>
        Vector imbalanceVector;
        /// <summary>
        /// Phaseless magnitude from the final check or verification step; PrintResult reports null
        /// as NoBalanceRequired.
        /// </summary>
        Vector finalImbalanceVector;
        /// <summary>
        /// False during the initial and trial runs, true once the final check or verification step
        /// is initialised or run.
        /// </summary>
        bool trialsComplete;

        /// <summary>
        /// Protected, so callers go through CreateInstance, which calls
        /// InstanceConstructionComplete after all steps are registered.
        /// </summary>
        protected NoPhaseBalanceAnalyser(Action<Action> invokeOnUiThreadFunction, IBalanceUIControl balanceUi, IBalanceConfig configuration, IWeightPlacement weightPlacement) : base(invokeOnUiThreadFunction, balanceUi, configuration, weightPlacement)
        {
            ThreePointCalibration threePointCalibration;

            noPhaseControl = new BalancePrompts(balanceUi);

            // Its Angle spaces the trial positions: trial i is placed at i * Angle, so the three
            // trials sit at 0, Angle and 2 * Angle.
            threePointCalibration = new ThreePointCalibration(ax.anf(60));

            // Initial run, measured without a trial weight.
            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Properties.Resources.InitialRunStep,
                InitialiseStep = delegate { noPhaseControl.ShowWeightPlacement(WeightPlacement); },
                RunStep = delegate
                {
                    // Resetting here keeps a rerun of the initial step from reusing a scale factor
                    // from an earlier calibration.
                    scaleFactor = ax.anf(15);
                    trialsComplete = false;
                    noPhaseControl.ShowCalibrationStart();
                    PercentageComplete = 0;
                    Running = true;
                },
                FinishedStep = delegate
                {
                    // The amplitude present when the run finishes becomes the baseline for all
                    // three trials.
                    baselineAmplitude = currentAmplitude;
                    return true;
                },
                ClearResult = delegate
                {
                    // Clearing the baseline step also discards every later result, because all of
                    // them derive from the baseline.
                    WeightPlacement.Reset();
                    hasPrintData = false;
                    this.imbalanceVector = null;
                    finalImbalanceVector = null;
                }
            });

            for (var i = 0; i < 3; i++)
            {
                // A per-iteration copy; the for variable is shared across iterations, so closures
                // that captured it would all see 3 once the loop ends.
                var index = i;
                StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
                {
                    Description = $"{Properties.Resources.TrialWeightStep}{au.amv(45021)}{index + 1}{au.amv(45021)}",
                    InitialiseStep = delegate { WeightPlacement.SetTrialAngle(index * threePointCalibration.Angle); noPhaseControl.ShowLaserCalibration(WeightPlacement.GetTrialWeightText()); },
                    RunStep = delegate
                    {
                        trialsComplete = false;
                        scaleFactor = ax.anf(15);
                        // Reapplied on each run so that rerunning this trial after another one
                        // restores its own angle.
                        WeightPlacement.SetTrialAngle(index * threePointCalibration.Angle);
                        noPhaseControl.ShowLaserCheck();
                        PercentageComplete = 0;
                        Running = true;
                    },
                    FinishedStep = delegate
                    {
                        trialAmplitudes[index] = currentAmplitude;
                        Tracer.WriteInfo($"{au.amv(44135)}{index}{au.amv(44531)}{currentAmplitude}", "", true, false);
                        // Read before RemoveTrial, so the prompts below use the text obtained
                        // while the trial is still recorded.
                        var removeTrialWeightText = WeightPlacement.GetRemoveTrialWeightText();
                        WeightPlacement.RemoveTrial();
                        // Only the third trial has all the amplitudes it needs; the first two just
                        // store theirs and succeed.
                        if (index != 2)
                        {
                            return true;
                        }

                        try
                        {
                            // Combines the baseline, the three trial amplitudes and the configured
                            // trial weight into the imbalance vector, and overwrites scaleFactor
                            // with the calculated value.
                            imbalanceVector = threePointCalibration.CalcMagnitude(baselineAmplitude, trialAmplitudes[0], trialAmplitudes[1], trialAmplitudes[2], Config.TrialWeight, out scaleFactor);
                            Tracer.WriteInfo($"{au.amv(44435)}{imbalanceVector}", "", true, false);
                            Tracer.WriteInfo($"{au.amv(44528)}{scaleFactor}", "", true, false);
                            // The calibration vector is the inverse of the imbalance, so the
                            // correction sits opposite the measured heavy spot.
                            WeightPlacement.SetCalibrationVector(imbalanceVector.Invert());
                            // Both entries carry the same formatted magnitude; only the vector
                            // direction differs.
                            CurrentPhasePoints[BalancingVectorType.OriginalImbalance] = new BalancingVector(BalancingVectorType.OriginalImbalance, imbalanceVector, true,
                                WeightPlacement.FormatImbalance(imbalanceVector.Magnitude));
                            CurrentPhasePoints[BalancingVectorType.CorrectionWeight] = new BalancingVector(BalancingVectorType.CorrectionWeight, imbalanceVector.Invert(), true,
                                WeightPlacement.FormatImbalance(imbalanceVector.Magnitude));

                            // Above the high threshold the result is shown and printable, but the
                            // step fails, so the procedure does not advance.
                            if (WeightPlacement.IsFinalImbalanceTooHigh(imbalanceVector.Magnitude))
                            {
                                noPhaseControl.ShowLaserCalibrationResult(WeightPlacement.FormatImbalance(imbalanceVector.Magnitude));
                                hasPrintData = true;
                                return false;
                            }

                            // Below the low threshold, the magnitude is shown with the low
                            // threshold, the removal text and the placement description, and the
                            // step succeeds.
                            if (WeightPlacement.IsFinalImbalanceTooLow(imbalanceVector.Magnitude))
                            {
                                noPhaseControl.ShowWeightPosition(WeightPlacement.FormatImbalance(imbalanceVector.Magnitude), WeightPlacement.FormatImbalanceNoScale(Config.InbalanceLowThresh), removeTrialWeightText,
                                    WeightPlacement.WeightPlacementDescription);
                                hasPrintData = true;
                                return true;
                            }

                            // Between the thresholds, the calibration prompt shows the removal
                            // text, magnitude and placement, and the step still succeeds.
                            noPhaseControl.ShowCalibrationError(removeTrialWeightText, WeightPlacement.FormatImbalance(imbalanceVector.Magnitude), WeightPlacement.WeightPlacementDescription);
                            hasPrintData = true;
                            return true;
                        }
                        catch (ArithmeticException)
                        {
                            noPhaseControl.ShowUnsupported();
                            System.Diagnostics.Trace.WriteLine(au.amv(44468));
                            return false;
                        }
                    },
                    ClearResult = delegate
                    {
                        // Undoes only what the third trial produced; the stored trial amplitudes
                        // stay until they are overwritten.
                        CurrentPhasePoints.Remove(BalancingVectorType.OriginalImbalance);
                        CurrentPhasePoints.Remove(BalancingVectorType.CorrectionWeight);
                        weightPlacement.SetCalibrationVector(null);
                        hasPrintData = false;
                        this.imbalanceVector = null;
                        finalImbalanceVector = null;
                    }
                });
            }

            // Final check after the correction weight is fitted.
            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Properties.Resources.FinalCheckStep,
                InitialiseStep = delegate { trialsComplete = true; },
                RunStep = delegate
                {
                    trialsComplete = true;
                    noPhaseControl.ShowMeasuring();
                    PercentageComplete = 0;
                    Running = true;
                },
                FinishedStep = delegate
                {
                    hasPrintData = true;
                    // Magnitude is amplitude times scale factor; for example, 0.4 × 25 gives 10 in
                    // the units of the calibrated trial weight.
                    finalImbalanceVector = new PhaselessVector(currentAmplitude * scaleFactor);
                    var finalMagnitude = finalImbalanceVector.Magnitude;
                    Tracer.WriteInfo($"8.5 Fixed angle (True): {WeightPlacement.FormatWeight(finalImbalanceVector.Magnitude)} {WeightPlacement.FormatImbalance(finalImbalanceVector.Magnitude)}", "",
                        true, false);
                    // ToPhaselessVector normalises against the original imbalance whenever the
                    // calibration produced one.
                    CurrentPhasePoints[BalancingVectorType.FinalImbalance] = new BalancingVector(BalancingVectorType.FinalImbalance, ToPhaselessVector(finalMagnitude), false, null);
                    // A success prompt is shown and true returned only below the low threshold;
                    // any other magnitude returns false with the instructions prompt.
                    if (WeightPlacement.IsFinalImbalanceTooLow(finalMagnitude))
                    {
                        noPhaseControl.ShowPromptWithCaption(WeightPlacement.FormatImbalance(finalMagnitude), WeightPlacement.FormatImbalanceNoScale(Config.InbalanceLowThresh));
                        Tracer.WriteInfo(Properties.Resources.BalanceAchieved, "", true, false);
                        return true;
                    }

                    Tracer.WriteInfo(Properties.Resources.BalanceNotAchieved, "", true, false);
                    noPhaseControl.ShowPromptInstructions(WeightPlacement.FormatImbalance(finalMagnitude));
                    return false;
                },
                ClearResult = delegate
                {
                    CurrentPhasePoints.Remove(BalancingVectorType.FinalImbalance);
                    hasPrintData = false;
                    finalImbalanceVector = null;
                }
            });

            // Verification run with the weight at a fixed angle.
            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Properties.Resources.VerificationStep,
                InitialiseStep = delegate { trialsComplete = true; },
                RunStep = delegate
                {
                    // Republishes the final-check magnitude, so it needs finalImbalanceVector from
                    // a finished final check step.
                    CurrentPhasePoints[BalancingVectorType.FinalImbalance] = new BalancingVector(BalancingVectorType.FinalImbalance, ToPhaselessVector(finalImbalanceVector.Magnitude), false, null);
                    trialsComplete = true;
                    noPhaseControl.ShowWaiting();
                    PercentageComplete = 0;
                    Running = true;
                },
                FinishedStep = delegate
                {
                    // Scaled the same way as the final check, using the factor from calibration.
                    var fixedAngleImbalance = currentAmplitude * scaleFactor;
                    CurrentPhasePoints[BalancingVectorType.FixedAngleImbalance] = new BalancingVector(BalancingVectorType.FixedAngleImbalance, ToPhaselessVector(fixedAngleImbalance), false, null);
                    // Overwrites the final-check value, so PrintResult reports the verification
                    // figure afterwards.
                    finalImbalanceVector = new PhaselessVector(fixedAngleImbalance);
                    // Original minus fixed-angle imbalance; for example, 30 − 12 gives 18, and a
                    // larger fixed-angle value makes it negative.
                    var remainingImbalance = imbalanceVector.Magnitude - fixedAngleImbalance;
                    Tracer.WriteInfo($"{au.amv(44232)}{fixedAngleImbalance}", "", true, false);
                    Tracer.WriteInfo($"{au.amv(44924)}{remainingImbalance}", "", true, false);
                    // The displayed remainder is absolute, but the flag tests the signed value, so
                    // any negative remainder is below ax.anf(6).
                    noPhaseControl.ShowRotation(WeightPlacement.FormatImbalance(fixedAngleImbalance), WeightPlacement.FormatImbalance(Math.Abs(remainingImbalance)), remainingImbalance < ax.anf(6));
                    return true;
                },
                ClearResult = delegate { CurrentPhasePoints.Remove(BalancingVectorType.FixedAngleImbalance); }
            });
        }
        /// <summary>
        /// Accepts half the range on each side, bounds excluded; DesiredRPM 1000 with range 100
        /// accepts 951 to 1049 when the values are integers.
        /// </summary>
        protected override bool WithinRpmRange =>
            currentRpm > Config.DesiredRPM - (Config.DesiredRPMRange / 2) &&
            currentRpm < Config.DesiredRPM + (Config.DesiredRPMRange / 2);

        /// <summary>
        /// Creates a new instance of NoPhaseBalanceAnalyser.
        /// </summary>
        /// <param name="invokeOnUiThreadFunction">The invoke on UI thread function.</param>
        /// <param name="balanceUi">The balance UI.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="weightPlacement">The weight placement.</param>
        /// <returns>The balance analyser.</returns>
        public static NoPhaseBalanceAnalyser CreateInstance(Action<Action> invokeOnUiThreadFunction, IBalanceUIControl balanceUi, IBalanceConfig configuration, IWeightPlacement weightPlacement)
        {
            var ret = new NoPhaseBalanceAnalyser(invokeOnUiThreadFunction, balanceUi, configuration, weightPlacement);

            // Runs after the constructor body, so the base class sees every registered step.
            ret.InstanceConstructionComplete();

            return ret;
        }

        /// <summary>
        /// Checks the rpm is steady.
        /// </summary>
        /// <param name="trigger">The trigger.</param>
        /// <param name="scale">The scale.</param>
        /// <returns>Whether the RPM is steady.</returns>
        public static bool CheckRpmIsSteady(BrivaVik.Signals.Signal1 trigger, float scale = 10.0f)
        {
            ArgumentNullException.ThrowIfNull(trigger, nameof(trigger));

            // Crossing positions of the trigger signal; crossings two apart bound one full cycle.
            var crossings = (new CrossingPointCalculator(BrivaVik.Signals.SignalF.Convert(trigger).Data)).CrossingPointsAbsolute();

            if (crossings == null || (crossings.Length == 0))
            {
                return false;
            }

            var list = new List<int>();

            // Each entry is the distance from a crossing to the one two later; crossings at 10, 30
            // and 50 give a period of 40.
            for (var i = 2; i < crossings.Length; i++)
            {
                list.Add(crossings[i] - crossings[i - 2]);
            }

            // Too few periods for a reliable median.
            if (list.Count < ax.anb(18))
            {
                return false;
            }

            list.Sort();

            // Upper median of the sorted periods.
            var medianPeriod = list[list.Count / 2];

            // Length / medianPeriod estimates the cycle count and must agree with half the
            // crossings to within 3; a length of 4000, a period of 40 and 200 crossings give 100
            // against 100.
            if (medianPeriod == 0 || (Math.Abs((trigger.Length / medianPeriod) - (crossings.Length / 2)) > 3))
            {
                return false;
            }

            // The short period is taken from near the low end and the long period is the
            // third-largest, skipping the extreme periods at each end.
            var shortPeriod = list[Math.Min(3, list.Count / 3)];
            var longPeriod = list[list.Count - 3];
            // (long − short) / (long × short × ScaleX) equals (1/short − 1/long) / ScaleX, the
            // spread between the fastest and slowest cycles.
            var frequencySpread = Math.Abs((longPeriod - shortPeriod) / (longPeriod * shortPeriod * trigger.ScaleX));
            // The allowed spread shrinks as the record gets longer.
            var allowedSpread = (ax.anf(15) / (trigger.ScaleX * ax.anf(18) * trigger.Length));

            // The scale parameter widens the tolerance; the default multiplies it by 10.
            return (frequencySpread < scale * allowedSpread);
        }

        /// <summary>
        /// Gets the bin of interest.
        /// </summary>
        /// <param name="magnitude">The magnitude.</param>
        /// <returns>The bin of interest.</returns>
        public static int GetBinOfInterest(BrivaVik.Signals.SignalF magnitude)
        {
            ArgumentNullException.ThrowIfNull(magnitude, nameof(magnitude));

            // Number of bins, ax.anf(3) / ScaleX, excluded from each end of the spectrum before
            // searching.
            var maxAbsoluteRange = (int)(ax.anf(3) / magnitude.ScaleX);

            var len = magnitude.Length;

            // Returns the index of the largest value between the two margins.
            var result = Velbebex.SimpleIoC.Current.Resolve<ILevels>().MaxIndex(maxAbsoluteRange, len - maxAbsoluteRange, magnitude.Data,
                out var max);

            return result;
        }

        /// <summary>
        /// Setups the device.
        /// </summary>
        /// <param name="converter">The converter.</param>
        public override void SetupDevice(IConverter converter)
        {
            NoPhaseInitialisation.SetupDevice(converter);
        }

        private PhaselessVector ToPhaselessVector(double magnitude)
        {
            // With a calibration, the magnitude is divided by the original imbalance times two
            // constants; without one, it passes through unchanged.
            return imbalanceVector != null ? new PhaselessVector(magnitude / (imbalanceVector.Magnitude * ax.anf(36) * ax.anf(27))) : new PhaselessVector(magnitude);
        }

        /// <summary>
        /// Analyses the specified vibration and strobe.
        /// </summary>
        /// <param name="vibration">The vibration.</param>
        /// <param name="strobe">The strobe.</param>
        /// <returns>The vibration amplitude at the bin of interest, or a fallback value if the analysis fails.</returns>
        public double Analyse(BrivaVik.Signals.SignalF vibration, BrivaVik.Signals.SignalF strobe)
        {
            ArgumentNullException.ThrowIfNull(vibration, nameof(vibration));
            ArgumentNullException.ThrowIfNull(strobe, nameof(strobe));

            try
            {
                // Disposed when the block exits, including when an exception is thrown.
                using (var rDFT = new BrivaVik.RealDft(ax.anb(58)))
                {
                    // The same window is applied to both signals before their transforms, so their
                    // spectra are treated alike.
                    var window = BrivaVik.Window.Create(0);
                    window.Apply(strobe.Data);

                    var fft = rDFT.Forward(strobe);

                    window.Apply(vibration.Data);

                    var fft2 = rDFT.Forward(vibration);

                    // Vibration magnitude spectrum; the second argument is ax.anf(9) / ScaleX
                    // bins.
                    var magnitude = BrivaVik.Signals.ZignalF.Magnitude(fft2, (int)(ax.anf(9) / fft2.ScaleX));

                    // The bin is chosen from the strobe spectrum, so the vibration is read at the
                    // strobe's dominant frequency.
                    var binOfInterest = GetBinOfInterest(BrivaVik.Signals.ZignalF.Magnitude(fft, (int)(ax.anf(9) / fft.ScaleX)));

                    double result = magnitude.Data[binOfInterest];

                    // FFTSignal is expressed in decibels relative to the amplitude at that bin.
                    FFTSignal = BrivaVik.FFT.ToDecibel(magnitude, magnitude.Data[binOfInterest]);
                    return result;
                }

            }
            catch (Exception ex)
            {
                // Any failure is logged as a warning, and the fixed fallback below is returned
                // instead.
                Tracer.WriteExceptionAsWarning(ex, canSendMessageToUser: true);
            }

            return ax.anf(21);
        }

        /// <summary>
        /// Gets a value indicating whether this instance has print data.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has print data; otherwise, <c>false</c>.
        /// </value>
        public override bool HasPrintData => hasPrintData;

        /// <summary>
        /// Gets a value indicating whether printing is supported.
        /// </summary>
        /// <value>
        /// <c>true</c> if printing is supported; otherwise, <c>false</c>.
        /// </value>
        public override bool PrintingSupported => true;

        /// <summary>
        /// Gets the print result.
        /// </summary>
        /// <value>
        /// The print result.
        /// </value>
        public override BalancingPrintResult PrintResult
        {
            get
            {
                // Null until a step has produced an imbalance result.
                if (!HasPrintData)
                {
                    return null;
                }

                // Without a final measurement, the original imbalance stands in, and Passed is
                // judged on that magnitude.
                var vector = finalImbalanceVector ?? this.imbalanceVector;
                var printResult = new Printing.BalancingPrintResult
                {
                    OriginalImbalanceVector = this.imbalanceVector,
                    FinalImbalanceVector = vector,
                    InbalanceHighThresh = this.Config.InbalanceHighThresh,
                    WeightPlacementDescription = this.WeightPlacement.WeightPlacementDescription,
                    InbalanceLowThresh = this.Config.InbalanceLowThresh,
                    WeightPlacement = this.WeightPlacement,
                    Passed = this.WeightPlacement.IsFinalImbalanceTooLow(vector.Magnitude),
                    NoBalanceRequired = this.finalImbalanceVector == null
                };

                return printResult;
            }
        }
    }
}
