/*
 * Turns blocks of vibration and strobe samples into imbalance vectors and runs a strobe-guided
 * propshaft balancing sequence. Each block is validated and filtered, cut into per-revolution
 * cycles between strobe crossings, and averaged into one waveform. The waveform's peak position
 * gives the phase, and the mean cycle magnitude gives the size. DataReady shows that vector live
 * and, while a step is Running within RPM range, accumulates vectors into BestFoundVec until
 * Config.NumberOfCaptures is reached, then finishes the step. Step end handlers move BestFoundVec
 * into TestVec or CalibrationVec, which the UI, tracer and PrintResult then read.
 */
using System;
using System.Collections.Generic;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Controls;
using PropshaftBalancing.Printing;
using PropshaftBalancing.Properties;
using PropshaftBalancing.WeightPlacement;
using Velbebex;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Interfaces.Performance;
using BrivaVik;
using BrivaVik.Filters;
using BrivaVik.Signals;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using PropshaftBalancing.Analyser.Common;
using PropshaftBalancing.Device;

namespace PropshaftBalancing.Analyser.Strobe
{
    public partial class StrobeBalanceAnalyser : BaseBalanceAnalyser
    {
        /// <summary>
        /// Raw per-block vectors collected during the current Running step; emptied when the
        /// capture count is reached so the next step starts from zero.
        /// </summary>
        private readonly List<Vector> m_vecsListHolder = new List<Vector>();
        private bool m_bolPrintDataAvailable;
        private Vector m_vecBestFound;
        private BalanceUIController m_balanceUIController;
        /// <summary>
        /// Factor returned by WeightPlacement.SetTrialAngle and later handed to
        /// CalculatePhaseOffsetAndScaledFactor together with the trial-weight measurement.
        /// </summary>
        private double m_dblBestFoundFactor;
        private StrobeWeightCalculator m_weightCalculator;
        /// <summary>
        /// Imbalance measured by the first strobe step, before any trial weight; stage 1 and
        /// PrintResult use it as the original imbalance.
        /// </summary>
        private Vector m_vecTestVec;
        /// <summary>
        /// Remaining imbalance measured by the check step; PrintResult and the final-check step
        /// compare against it.
        /// </summary>
        private Vector m_vecCalibrationVec;

        /// <summary>
        /// The configuration must implement IStrobeBalanceConfig, otherwise the casts below throw
        /// InvalidCastException.
        /// </summary>
        protected StrobeBalanceAnalyser(Action<Action> invokeOnUiThreadFunction,
            IBalanceUIControl balanceUi, IBalanceConfig configuration, IWeightPlacement weightPlacement)
            : base(invokeOnUiThreadFunction, balanceUi, configuration, weightPlacement)
        {
            m_balanceUIController = new BalanceUIController(balanceUi);
            WeightCalculator = new StrobeWeightCalculator((IStrobeBalanceConfig) configuration,
                ((IStrobeBalanceConfig) Config).LightPhaseOffset);
            // Cleared first so that only the steps registered below exist in the controller.
            StepController.Clear();

            // A CalibrateConfig gets the single trial-weight calibration step; any other
            // configuration gets the four-step balancing sequence.
            if (configuration is CalibrateConfig)
                SetUpCalibrateBalancing();
            else
                SetUpStrobeBalancing();
        }

        /// <summary>
        /// Use this instead of the protected constructor so that InstanceConstructionComplete runs
        /// on a fully constructed object.
        /// </summary>
        public static StrobeBalanceAnalyser CreateInstance(Action<Action> invokeOnUiThreadFunction,
            IBalanceUIControl balanceUi, IBalanceConfig configuration, IWeightPlacement weightPlacement)
        {
            var newAnalyser = new StrobeBalanceAnalyser(invokeOnUiThreadFunction, balanceUi, configuration,
                weightPlacement);
            newAnalyser.InstanceConstructionComplete();
            return newAnalyser;
        }

        public bool PrintDataAvailable
        {
            get => m_bolPrintDataAvailable;
            protected set => m_bolPrintDataAvailable = value;
        }

        public override bool HasPrintData => PrintDataAvailable;
        public override bool PrintingSupported => true;

        /// <summary>
        /// Null until a step sets PrintDataAvailable; both vectors go through the scaled transform,
        /// so Passed and NoBalanceRequired compare scaled magnitudes against the placement's low
        /// threshold.
        /// </summary>
        public override BalancingPrintResult PrintResult
        {
            get
            {
                if (!HasPrintData)
                    return null;

                var finalImbalance = WeightCalculator.TransformScaled(CalibrationVec);
                var originalImbalance = WeightCalculator.TransformScaled(TestVec);
                var printData = new BalancingPrintResult
                {
                    OriginalImbalanceVector = originalImbalance,
                    FinalImbalanceVector = finalImbalance,
                    InbalanceHighThresh = Config.InbalanceHighThresh,
                    WeightPlacementDescription = WeightPlacement.WeightPlacementDescription,
                    InbalanceLowThresh = Config.InbalanceLowThresh,
                    WeightPlacement = WeightPlacement,
                    Passed = WeightPlacement.IsFinalImbalanceTooLow(finalImbalance.Magnitude),
                    NoBalanceRequired = WeightPlacement.IsFinalImbalanceTooLow(originalImbalance.Magnitude)
                };

                return printData;
            }
        }

        /// <summary>
        /// Shared by DataReady and the step handlers; BestFoundVec outlives the list clear and is
        /// what the end-of-step handlers read.
        /// </summary>
        internal List<Vector> DataHolderList => m_vecsListHolder;

        internal Vector BestFoundVec
        {
            set => m_vecBestFound = value;
            get => m_vecBestFound;
        }

        internal BalanceUIController BUIController
        {
            get => m_balanceUIController;
            set => m_balanceUIController = value;
        }

        internal double BestFoundFactor
        {
            get => m_dblBestFoundFactor;
            set => m_dblBestFoundFactor = value;
        }

        internal StrobeWeightCalculator WeightCalculator
        {
            get => m_weightCalculator;
            set => m_weightCalculator = value;
        }

        internal Vector TestVec
        {
            get => m_vecTestVec;
            set => m_vecTestVec = value;
        }

        internal Vector CalibrationVec
        {
            get => m_vecCalibrationVec;
            set => m_vecCalibrationVec = value;
        }

        public override void SetupDevice(IConverter converter)
        {
            StrobeInitialisation.SetUpDevice(converter);
        }

        /// <summary>
        /// Returns null when either signal is null, the accelerometer check fails, no trigger
        /// points of interest are found or no cycle survives validation; otherwise it also updates
        /// CurrentRPM and FFTSignal as side effects.
        /// </summary>
        internal Vector PeekAtData(SignalF vibration, SignalF strobe)
        {
            if (vibration == null || strobe == null)
                return null;

            // Null when there is no controller or converter, in which case GetValueOrDefault
            // passes false to the validator.
            var hasIepe = Controller?.Converter?.HasIepeChannels();
            var validator = new BalancingValidator(strobe, vibration, hasIepe.GetValueOrDefault());
            VibrationSignalValid = validator.ValidateAccelerometer();

            if (!VibrationSignalValid)
                return null;

            SignalF triggers;
            SignalF vibrationFiltered;
            CreateMarkerSignalAndFilterVibration(vibration, strobe, out vibrationFiltered, out triggers);

            // Crossing positions in the trimmed strobe signal, as sample indices; both trimmed
            // signals share the same offset, so these indices address the filtered vibration too.
            var crossingPoints = new CrossingPointCalculator(triggers.Data).CrossingPointsAbsolute();
            var poi = ProcessingFunctions.FindTriggerPointsOfInterest(crossingPoints);

            if (poi == null || poi.Length == 0)
                return null;

            var validTriggers = CreateAListOfValidPositivePeaks(crossingPoints, poi, vibrationFiltered);

            if (validTriggers.Count == 0)
                return null;

            // CalculateRpm returns 1 / (median cycle length × ScaleX); if ScaleX is the sample
            // interval in seconds, a median of 500 samples at 0.0001 s gives 20 rev/s, and ×60
            // gives 1200 RPM, truncated to int.
            CurrentRPM = (int) (((60.0F)*(CalculateRpm(triggers.ScaleX, validTriggers))));
            FFTSignal = ProduceTheAverageWaveform(validTriggers);
            // Phase comes from the peak of the averaged waveform, magnitude from the mean of the
            // per-cycle magnitudes.
            return ReturnBestFoundVec(FFTSignal, CalcAverageMagnatude(validTriggers));
        }

        protected override void DataReady(SignalF vibration, SignalF vibration2, SignalF strobe)
        {
            // Runs for every block, whether or not a step is capturing, so the live display
            // follows the shaft.
            var vec = PeekAtData(vibration, strobe);

            if (vec == null)
            {
                // With no usable vector the live reading is withdrawn, so the display does not
                // keep showing a stale point.
                CurrentRPM = 0;
                CurrentPhasePoints.Remove(BalancingVectorType.Vibration);
                FFTSignal = null;
            }
            else
            {
                CurrentPhasePoints[BalancingVectorType.Vibration] =
                    new BalancingVector(BalancingVectorType.Vibration, WeightCalculator.Transform(vec), false, null);

                //if capturing is requested.
                if (Running && WithinRpmRange && DataHolderList.Count < Config.NumberOfCaptures)
                {
                    // Only vectors from in-range blocks are kept, so out-of-range blocks pause a
                    // step without resetting it.
                    DataHolderList.Add(vec);

                    BestFoundVec = StrobeResultAverager.CalculatePhaseAndMagnitudeStatistic(DataHolderList, 6);
                    // Integer percentage, for example 3 of 8 captures gives 300/8 = 37.
                    PercentageComplete = DataHolderList.Count*100/Config.NumberOfCaptures;

                    // The log text is built before the list is cleared, and FinishStep comes last
                    // so its end handler sees the final BestFoundVec.
                    if (PercentageComplete >= 100)
                    {
                        Running = false;
                        var logMessage = $"{StepController.CurrentStep?.Description} has collected data {BestFoundVec}";

                        DataHolderList.Clear();
                        Tracer.WriteInfo(logMessage, "", true, false, Resources.Strobe, Resources.Strobe, 6);
                        StepController.FinishStep();
                    }
                }
            }
        }

        /// <summary>
        /// The vibration is low-pass filtered, then both signals are trimmed identically so that
        /// strobe crossing indices line up with the filtered vibration samples.
        /// </summary>
        private static void CreateMarkerSignalAndFilterVibration(SignalF vibration, SignalF strobe, out SignalF output,
            out SignalF output2)
        {
            var lowPass = FilterF.LowPass(550.0F*strobe.ScaleX, 1000).Run(SignalF.Convert(vibration));
            output = RemovePhaseStartSignal(lowPass, 1000);
            output2 = RemovePhaseStartSignal(SignalF.Convert(strobe), 1000);
        }

        /// <summary>
        /// Keeps Length - phaseStart samples starting at phaseStart/2, dropping half of phaseStart
        /// from each end; 10000 samples with phaseStart 1000 become 9000 samples taken from indices
        /// 500 to 9499. The input must be longer than phaseStart.
        /// </summary>
        private static SignalF RemovePhaseStartSignal(SignalF x, int phaseStart)
        {
            var output = (SignalF) x.CloneEmpty(x.Data.Length - phaseStart);
            Array.Copy(x.Data, phaseStart/2, output.Data, 0, output.Data.Length);
            output.Invalidate();

            return output;
        }

        /// <summary>
        /// data holds crossing sample indices and poi holds indices into data; each usable entry
        /// becomes one cycle that runs from its next neighbour's span.
        /// </summary>
        private static List<SamplePoint> CreateAListOfValidPositivePeaks(int[] data, int[] poi, SignalF signal)
        {
            SamplePoint samplPoint;
            var validVec = new List<SamplePoint>();
            var lowestSlope = (data[1] - data[0]);

            for (var i = 0; i < poi.Length; i++)
            {
                var convertedVal = poi[i];

                // An entry needs a crossing before and after it, so the first and last crossings
                // are skipped.
                if (convertedVal - 1 < 0)
                    continue;

                if (convertedVal + 1 >= data.Length)
                    continue;

                // With crossings 100, 600 and 1100 around entry 1, slope is (600-100)/2 = 250
                // using integer division and y is 1000, so the cycle starts at 350 and is 1000
                // samples long.
                var slope = (data[convertedVal] - data[convertedVal - 1])/2;
                var y = data[convertedVal + 1] - data[convertedVal - 1];

                samplPoint = new SamplePoint(data[convertedVal] - slope, y);
                lowestSlope = Math.Min(lowestSlope, y);

                // Cycles that PopField rejects against the filtered vibration are skipped rather
                // than failing the block.
                if (samplPoint.PopField(signal, 1000) == null)
                    continue;

                validVec.Add(samplPoint);
            }

            //remove the last index
            if (validVec.Count > 0)
                validVec.RemoveAt(validVec.Count - 1);

            return validVec;
        }

        /// <summary>
        /// Sorts the caller's list in place by length and takes the middle element, which is the
        /// upper median for even counts; the caller guarantees at least one entry. Later averaging
        /// only sums, so the reordering does not affect it.
        /// </summary>
        private static double CalculateRpm(double scale, List<SamplePoint> poi)
        {
            poi.Sort((x, y) => x.Length.CompareTo(y.Length));
            return (1.0F/(poi[poi.Count/2].Length*scale));
        }

        /// <summary>
        /// Sums every cycle's SubCycle into a 1000-sample buffer, then divides by the count; the
        /// caller never passes an empty list.
        /// </summary>
        private static SignalF ProduceTheAverageWaveform(List<SamplePoint> samples)
        {
            var avgSignal = new SignalF(1000);

            foreach (var item in samples)
            {
                var subCycle = item.SubCycle;
                SimpleIoC.Current.Resolve<IMaths>().Add(subCycle, avgSignal.Data);
            }

            SimpleIoC.Current.Resolve<IMaths>().DivideByConstant(avgSignal.Data, samples.Count);
            return avgSignal;
        }

        private static float CalcAverageMagnatude(List<SamplePoint> samples)
        {
            var sum = 0.0F;
            foreach (var item in samples)
                sum += item.Magnitude;

            // An empty list gives 0 rather than a division by zero.
            return samples.Count > 0 ? sum/samples.Count : 0.0F;
        }

        private void SetUpCalibrateBalancing()
        {
            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Resources.StrobeBalancingPleaseAttachTheTrialWeight,
                InitialiseStep = InitializeTrialWeightBalance,
                RunStep = RunTrailWeight,
                FinishedStep = EndTrialWeightBalance
            });
        }

        /// <summary>
        /// Steps are registered in this order: initial imbalance, trial weight, check, final check.
        /// The two stage-2 steps have no initialise handler.
        /// </summary>
        private void SetUpStrobeBalancing()
        {
            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Resources.StrobeBalancing,
                InitialiseStep = InitializeFinalBalance,
                RunStep = RunFinalBalance,
                FinishedStep = EndFinalBalanceStrobe,
                ClearResult = ClearResultFinalBalance
            });

            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Resources.StrobeBalancingPleaseAttachTheTrialWeight,
                InitialiseStep = InitializeCalibrationStage1,
                RunStep = RunCalibrationStage1,
                FinishedStep = EndCalibrationStage1,
                ClearResult = ClearResultCalibrateStage1
            });

            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Resources.StrobeBalancingStage2Option1,
                RunStep = RunCalibrationStage2,
                FinishedStep = EndCalibrationStage2,
                ClearResult = ClearResultCalibrateStage2
            });

            StepController.Add(new BalancingStep(GetInvokeOnUiThreadFunction())
            {
                Description = Resources.StrobeBalancingStage2Option2,
                RunStep = RunCalibrationStage2Option2,
                FinishedStep = EndCalibrationStage2Option2,
                ClearResult = ClearResultCalibrateStage2Option2
            });
        }

        /// <summary>
        /// The maximum sample's index maps onto one PI2 turn across the waveform length; with
        /// length 1000, a peak at index 250 gives PI2/4 before CheckAngle normalises it. The
        /// supplied magnitude is used unchanged.
        /// </summary>
        private Vector ReturnBestFoundVec(SignalF FFTSignal, double add)
        {
            var inc = (ProcessingFunctions.PI2/FFTSignal.Length);
            ArrayTools.Max(FFTSignal.Data, out int x);

            var angle = x*inc;

            // This check runs only after the peak search, so a non-strobe configuration still
            // costs one scan before it throws.
            if (!(Config is IStrobeBalanceConfig))
                throw new InvalidOperationException("Invalid operation for this mode");

            var bestFoundVec = Vector.PolarVector((ProcessingFunctions.CheckAngle(angle)), add);
            return bestFoundVec;
        }

        #region Balance Step Events

        private void InitializeTrialWeightBalance()
        {
            // Calibration has no prior measurement, so the trial weight is placed at angle zero.
            BestFoundFactor = WeightPlacement.SetTrialAngle(0.0F);
            BUIController.SetTrialWeight(WeightPlacement.GetTrialWeightText());
        }

        private void RunTrailWeight()
        {
            BUIController.Enter();
            PercentageComplete = 0;
            Running = true;
        }

        private bool EndTrialWeightBalance()
        {
            // A zero vector stands in for the untrialled shaft, so the offset and scale come from
            // the trial run alone before the calibration config is marked complete.
            WeightCalculator.CalculatePhaseOffsetAndScaledFactor(Vector.PolarVector(0.0F, 0.0F),
                BestFoundVec,
                BestFoundFactor);

            ((CalibrateConfig) Config).Complete();
            return true;
        }

        private void InitializeFinalBalance()
        {
            BUIController.FinalWeight(WeightPlacement);
        }

        private void RunFinalBalance()
        {
            BUIController.EnterFinalBalance();
            PercentageComplete = 0;
            Running = true;
        }

        /// <summary>
        /// Stores the averaged measurement as the original imbalance; stage 1 cannot start
        /// correctly until TestVec is set here.
        /// </summary>
        private bool EndFinalBalanceStrobe()
        {
            TestVec = BestFoundVec;
            CurrentPhasePoints[BalancingVectorType.Actual] =
                new BalancingVector(BalancingVectorType.Actual, WeightCalculator.Transform(TestVec), false, null);
            return true;
        }

        /// <summary>
        /// Also resets the weight placement, so redoing this step discards any trial setup that
        /// followed.
        /// </summary>
        private void ClearResultFinalBalance()
        {
            PrintDataAvailable = false;
            CurrentPhasePoints.Remove(BalancingVectorType.Actual);
            WeightPlacement.Reset();
        }

        private void InitializeCalibrationStage1()
        {
            // The trial weight goes at the scaled phase of the original imbalance, so this depends
            // on EndFinalBalanceStrobe having set TestVec.
            BestFoundFactor = WeightPlacement.SetTrialAngle(WeightCalculator.TransformScaled(TestVec).Phase);
            BUIController.SetTrialWeight(WeightPlacement.GetTrialWeightText());
        }

        private void RunCalibrationStage1()
        {
            BUIController.Enter();
            PercentageComplete = 0;
            Running = true;
        }

        private bool EndCalibrationStage1()
        {
            // Offset and scale are derived from the change between the original and trial
            // measurements; every later Transform and TransformScaled call depends on them.
            WeightCalculator.CalculatePhaseOffsetAndScaledFactor(TestVec, BestFoundVec, BestFoundFactor);

            // The correction is the scaled transform of the inverted original vector; the Actual
            // point shows its inverse and the Test point shows the correction itself.
            var vec = WeightCalculator.TransformScaled(TestVec.Invert());
            CurrentPhasePoints[BalancingVectorType.Actual] =
                new BalancingVector(BalancingVectorType.Actual, vec.Invert(), true,
                    WeightPlacement.FormatImbalance(vec.Magnitude));

            WeightPlacement.SetCalibrationVector(vec);
            CurrentPhasePoints[BalancingVectorType.Test] = new BalancingVector(BalancingVectorType.Test,
                vec, true, WeightPlacement.FormatImbalance(vec.Magnitude));

            // The removal text is read before RemoveTrial, which changes the placement state.
            var format = WeightPlacement.GetRemoveTrialWeightText();
            WeightPlacement.RemoveTrial();

            Tracer.WriteInfo($"Correction {vec}", "", true, false, Resources.Strobe, Resources.Strobe, 7);

            // A correction above the high threshold makes print data available and returns false
            // without showing the final weight.
            if (WeightPlacement.IsFinalImbalanceTooHigh(vec.Magnitude))
            {
                BUIController.ShowImbalanceTooHigh(WeightPlacement.FormatImbalance(vec.Magnitude));
                PrintDataAvailable = true;
                return false;
            }

            // Below the low threshold only an extra notice is shown; the final weight is still
            // displayed and the step returns true.
            if (WeightPlacement.IsFinalImbalanceTooLow(vec.Magnitude))
            {
                BUIController.ShowImbalanceBelowLowThreshold(WeightPlacement.FormatImbalance(vec.Magnitude),
                    WeightPlacement.FormatImbalanceNoScale(Config.InbalanceLowThresh), format,
                    WeightPlacement.WeightPlacementDescription);
            }

            BUIController.FinalStrobeWeight(format, WeightPlacement.FormatImbalance(vec.Magnitude),
                WeightPlacement.WeightPlacementDescription);
            return true;
        }

        /// <summary>
        /// Redoing stage 1 invalidates every later result, so the check and final-check points are
        /// removed along with Test.
        /// </summary>
        private void ClearResultCalibrateStage1()
        {
            PrintDataAvailable = false;
            CurrentPhasePoints.Remove(BalancingVectorType.FinalImbalance);
            CurrentPhasePoints.Remove(BalancingVectorType.RemainingImbalance);
            CurrentPhasePoints.Remove(BalancingVectorType.Test);
        }

        private void RunCalibrationStage2()
        {
            BUIController.EnterCheck();
            PercentageComplete = 0;
            Running = true;
        }

        private bool EndCalibrationStage2()
        {
            // Stored before the threshold test, so PrintResult and the final check use this
            // measurement whether the check passes or fails.
            CalibrationVec = BestFoundVec;
            CurrentPhasePoints[BalancingVectorType.RemainingImbalance] =
                new BalancingVector(BalancingVectorType.RemainingImbalance,
                    WeightCalculator.Transform(BestFoundVec), false, null);

            var magnitude = WeightCalculator.TransformScaled(BestFoundVec).Magnitude;

            Tracer.WriteInfo($"Remaining imbalance {BestFoundVec}, magnitude {magnitude}", "", true, false,
                Resources.Strobe, Resources.Strobe, 8);

            // A pass needs the scaled remaining magnitude below the low threshold; only a pass
            // makes print data available, and a fail returns false after asking for
            // re-calibration.
            if (WeightPlacement.IsFinalImbalanceTooLow(magnitude))
            {
                BUIController.ShowCheckPassed(WeightPlacement.FormatImbalance(magnitude),
                    WeightPlacement.FormatImbalanceNoScale(Config.InbalanceLowThresh));
                PrintDataAvailable = true;
                Tracer.WriteInfo(Resources.AddWeightAsShown, "", true, false, Resources.Strobe,
                    Resources.Strobe, 9);
                return true;
            }

            Tracer.WriteInfo(Resources.PleaseReMountTheTrialWeightAndReCaliBrate, "", true, false,
                Resources.Strobe, Resources.Strobe, 10);
            BUIController.ShowCheckFailed(WeightPlacement.FormatImbalance(magnitude));
            return false;
        }

        private void ClearResultCalibrateStage2()
        {
            PrintDataAvailable = false;
            CurrentPhasePoints.Remove(BalancingVectorType.RemainingImbalance);
        }

        private void RunCalibrationStage2Option2()
        {
            BUIController.EnterFinalCheck();
            PercentageComplete = 0;
            Running = true;
        }

        /// <summary>
        /// Compares the scaled magnitude from the check step with the current one; previous 12 and
        /// current 8 give a difference of 4, shown as a decrease, and a negative difference is
        /// flagged as an increase.
        /// </summary>
        private bool EndCalibrationStage2Option2()
        {
            var current = WeightCalculator.TransformScaled(BestFoundVec);
            CurrentPhasePoints[BalancingVectorType.FinalImbalance] =
                new BalancingVector(BalancingVectorType.FinalImbalance,
                    WeightCalculator.Transform(BestFoundVec), false, null);

            var previous = WeightCalculator.TransformScaled(CalibrationVec);
            var difference = previous.Magnitude - current.Magnitude;

            BUIController.ShowImbalanceChange(WeightPlacement.FormatImbalance(previous.Magnitude),
                WeightPlacement.FormatImbalance(Math.Abs(difference)), difference < 0.0);

            Tracer.WriteInfo($"Final imbalance {current}", "", true, false, Resources.Strobe,
                Resources.Strobe, 11);
            Tracer.WriteInfo($"Imbalance change {difference}", "", true, false, Resources.Strobe,
                Resources.Strobe, 12);
            return true;
        }

        private void ClearResultCalibrateStage2Option2()
        {
            CurrentPhasePoints.Remove(BalancingVectorType.FinalImbalance);
        }

        #endregion
    }
}
