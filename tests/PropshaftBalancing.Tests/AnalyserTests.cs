using System;
using System.Linq;
using System.Numerics;
using PropshaftBalancing.Analyser;
using PropshaftBalancing.Analyser.NoPhase;
using PropshaftBalancing.Analyser.Strobe;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.Device;
using Velbebex.Automotive.DSP;
using Xunit;

namespace PropshaftBalancing.Tests
{
    /// <summary>PB3: the analysers on captures of a shaft with a known imbalance.</summary>
    public class AnalyserTests
    {
        /// <summary>
        /// 65536 samples at 62500 Hz is about 1.05 s, some 26 turns at 1500 rpm.
        /// </summary>
        private const int Samples = 65536;

        /// <summary>
        /// This runs the one-time SimpleIoC set-up of the IPP classes that the analysers resolve.
        /// </summary>
        public AnalyserTests() => Ipp.Register();

        /// <summary>
        /// This gives six positions 60° apart, with 2 g and 5 g nuts stacked at most three high.
        /// The trial weight is 10 g, and DesiredRPM matches the default 1500 rpm of Shaft.
        /// </summary>
        private static T Nuts<T>(T config) where T : NutBalancingConfig
        {
            config.NumberOfPositions = 6;
            config.StartNumber = 1;
            config.SplitWeights = true;
            config.MaxNumberOfNutsToStack = 3;
            config.AvailableWeights = [2, 5];
            config.TrialWeight = 10;
            config.DesiredRPM = 1500;
            config.DesiredRPMRange = 400;
            config.NumberOfCaptures = 2;
            config.InbalanceHighThresh = 1000;
            config.InbalanceLowThresh = 0.5;
            config.MagUnit = ImbalanceMagUnit.Grams;
            return config;
        }

        /// <summary>
        /// This gives the phase in degrees, folded into [0, 360). For example, -80° becomes 280°.
        /// </summary>
        private static double Degrees(double radians) => (ProcessingFunctions.RadianToDegree(radians) % 360 + 360) % 360;

        [Fact]
        public void StrobeAnalyserFindsTheCorrectionOfAKnownImbalance()
        {
            var shaft = new Shaft();
            // The imbalance is 6 g at 100°. Its correction is the same mass opposite, 6 g at 280°,
            // asserted within ±5% and ±3°.
            var imbalance = Shaft.Weight(6, 100);
            var analyser = (StrobeBalanceAnalyser)BalancingAnalyserFactory.Create(a => a(), new TextView(), Nuts(new NutStrobeBalancingConfig()));
            var feed = new CaptureFeed(analyser);
            var steps = analyser.StepController.Steps.ToList();

            analyser.StepController.StartStep(steps[0]);
            // Step 0 is the initial run. There is a single plane, so the second sensor's feed
            // gives null.
            feed.FeedUntil(() => shaft.Vibration(imbalance, Samples), () => null, () => shaft.Strobe(Samples), () => steps[0].Finished);
            // This is the trial run: the 10 g of TrialWeight, added as a vector at the phase of
            // the position the analyser marked for it.
            var withTrial = imbalance + Complex.FromPolarCoordinates(10, analyser.WeightPlacementPoints.Single(p => !string.IsNullOrEmpty(p.Weight)).Phase);
            analyser.StepController.StartStep(steps[1]);
            feed.FeedUntil(() => shaft.Vibration(withTrial, Samples), () => null, () => shaft.Strobe(Samples), () => steps[1].Finished);

            var correction = analyser.CurrentPhasePoints[BalancingVectorType.Test].Vector;
            Assert.InRange(correction.Magnitude, 5.7, 6.3);
            Assert.InRange(Degrees(correction.Phase), 277, 283);
            // The speed comes from the strobe: 1500 rpm, within 10.
            Assert.InRange(analyser.CurrentRPM, 1490, 1510);
            // 280° lies between two of the six positions, so with SplitWeights the correction is
            // shared by two labels.
            Assert.Equal(["5", "6"], analyser.WeightPlacementPoints.Where(p => !string.IsNullOrEmpty(p.Weight)).Select(p => p.Label));
        }

        [Fact]
        public void DualStrobeAnalyserFindsTheCorrectionOfEachPlane()
        {
            var shaft = new Shaft();
            var front = Shaft.Weight(6, 100);
            // The rear imbalance is 9 g at 230°. Its correction is 9 g at 50° (230 + 180 - 360).
            var rear = Shaft.Weight(9, 230);
            var config = Nuts(new DualNutStrobeBalancingConfig());
            // The rear plane has eight positions against the front's six.
            config.NumberOfPositions2 = 8;
            config.StartNumber2 = 1;
            var analyser = (DualStrobeBalanceAnalyser)BalancingAnalyserFactory.Create(a => a(), new TextView(), config);
            var feed = new CaptureFeed(analyser);
            var steps = analyser.StepController.Steps.ToList();
            // This is the 10 g trial weight at the one position of a plane's list that carries a
            // weight.
            Complex Trial(System.Collections.Generic.List<WeightPlacement.WeightPlacementPoint> points) =>
                Complex.FromPolarCoordinates(10, points.Single(p => !string.IsNullOrEmpty(p.Weight)).Phase);

            analyser.StepController.StartStep(steps[0]);
            feed.FeedUntil(() => shaft.Vibration(front, Samples), () => shaft.Vibration(rear, Samples), () => shaft.Strobe(Samples), () => steps[0].Finished);
            var frontTrial = front + Trial(analyser.WeightPlacementPoints);
            analyser.StepController.StartStep(steps[1]);
            // Step 1 puts the trial on the front only, and the rear keeps its initial imbalance.
            feed.FeedUntil(() => shaft.Vibration(frontTrial, Samples), () => shaft.Vibration(rear, Samples), () => shaft.Strobe(Samples), () => steps[1].Finished);
            var rearTrial = rear + Trial(analyser.WeightPlacementPoints2);
            analyser.StepController.StartStep(steps[2]);
            // Step 2 puts the trial on the rear only, with the front back to its initial
            // imbalance.
            feed.FeedUntil(() => shaft.Vibration(front, Samples), () => shaft.Vibration(rearTrial, Samples), () => shaft.Strobe(Samples), () => steps[2].Finished);

            var frontCorrection = analyser.CurrentPhasePoints[BalancingVectorType.Correction].Vector;
            var rearCorrection = analyser.CurrentPhasePoints2[BalancingVectorType.Correction].Vector;
            Assert.InRange(frontCorrection.Magnitude, 5.7, 6.3);
            Assert.InRange(Degrees(frontCorrection.Phase), 277, 283);
            Assert.InRange(rearCorrection.Magnitude, 8.6, 9.4);
            Assert.InRange(Degrees(rearCorrection.Phase), 47, 53);
        }

        [Fact]
        public void DualStrobeAnalyserShowsTheInitialRunOfEachPlaneFromItsOwnSensor()
        {
            var shaft = new Shaft();
            var config = Nuts(new DualNutStrobeBalancingConfig());
            config.NumberOfPositions2 = 8;
            config.StartNumber2 = 1;
            var analyser = (DualStrobeBalanceAnalyser)BalancingAnalyserFactory.Create(a => a(), new TextView(), config);
            var feed = new CaptureFeed(analyser);
            var steps = analyser.StepController.Steps.ToList();

            analyser.StepController.StartStep(steps[0]);
            feed.FeedUntil(() => shaft.Vibration(Shaft.Weight(6, 100), Samples), () => shaft.Vibration(Shaft.Weight(9, 230), Samples), () => shaft.Strobe(Samples), () => steps[0].Finished);

            var front = analyser.CurrentPhasePoints[BalancingVectorType.Initial].Vector;
            var rear = analyser.CurrentPhasePoints2[BalancingVectorType.Initial].Vector;
            // Both sensors share Gain and Lag, so their amplitudes follow the masses: 9 g / 6 g =
            // 1.5.
            Assert.InRange(rear.Magnitude / front.Magnitude, 1.4, 1.6);
        }

        [Fact]
        public void NoPhaseAnalyserFindsAKnownImbalanceFromThreeTrialRuns()
        {
            // The no-phase analyser uses captures of its own fixed length.
            const int samples = NoPhaseInitialisation.NumSamples;
            var shaft = new Shaft();
            // This analyser reports the original imbalance itself, so 8 g at 70° is expected back,
            // not its opposite.
            var imbalance = Shaft.Weight(8, 70);
            var config = Nuts(new NutNoPhaseBalanceConfig());
            config.NumberOfCaptures = 1;
            var analyser = (NoPhaseBalanceAnalyser)BalancingAnalyserFactory.Create(a => a(), new TextView(), config);
            var feed = new CaptureFeed(analyser);
            var steps = analyser.StepController.Steps.ToList();

            analyser.StepController.StartStep(steps[0]);
            feed.FeedUntil(() => shaft.Vibration(imbalance, samples), () => null, () => shaft.Strobe(samples), () => steps[0].Finished);
            // The lambdas run inside FeedUntil within the same pass, so the shared loop variable
            // "trial" still holds this pass's value.
            for (var trial = 1; trial <= 3; trial++)
            {
                analyser.StepController.StartStep(steps[trial]);
                // The placement is read after StartStep, so the weight sits at this run's
                // position.
                var withTrial = imbalance + Complex.FromPolarCoordinates(10, analyser.WeightPlacementPoints.Single(p => !string.IsNullOrEmpty(p.Weight)).Phase);
                feed.FeedUntil(() => shaft.Vibration(withTrial, samples), () => null, () => shaft.Strobe(samples), () => steps[trial].Finished);
            }

            var found = analyser.CurrentPhasePoints[BalancingVectorType.OriginalImbalance].Vector;
            Assert.InRange(found.Magnitude, 7.6, 8.4);
            Assert.InRange(Degrees(found.Phase), 67, 73);
            Assert.Equal(["5"], analyser.WeightPlacementPoints.Where(p => !string.IsNullOrEmpty(p.Weight)).Select(p => p.Label));
        }

        [Fact]
        public void NoPhaseAnalyserSaysAnImbalanceWithinToleranceNeedsNoMore()
        {
            const int samples = NoPhaseInitialisation.NumSamples;
            var shaft = new Shaft();
            // 1 g is under the InbalanceLowThresh of 3, so the analyser reports it as within
            // tolerance.
            var imbalance = Shaft.Weight(1, 70);
            var config = Nuts(new NutNoPhaseBalanceConfig());
            config.NumberOfCaptures = 1;
            config.InbalanceLowThresh = 3;
            var view = new TextView();
            var analyser = (NoPhaseBalanceAnalyser)BalancingAnalyserFactory.Create(a => a(), view, config);
            var feed = new CaptureFeed(analyser);
            var steps = analyser.StepController.Steps.ToList();

            analyser.StepController.StartStep(steps[0]);
            feed.FeedUntil(() => shaft.Vibration(imbalance, samples), () => null, () => shaft.Strobe(samples), () => steps[0].Finished);
            for (var trial = 1; trial <= 3; trial++)
            {
                analyser.StepController.StartStep(steps[trial]);
                var withTrial = imbalance + Complex.FromPolarCoordinates(10, analyser.WeightPlacementPoints.Single(p => !string.IsNullOrEmpty(p.Weight)).Phase);
                feed.FeedUntil(() => shaft.Vibration(withTrial, samples), () => null, () => shaft.Strobe(samples), () => steps[trial].Finished);
            }

            Assert.Contains("The imbalance is within tolerance:", view.Lines);
        }

        [Fact]
        public void ThreePointCalibrationTakesThreeEqualTrialRuns()
        {
            // The trial positions are 120° apart. Equal trial amplitudes point nowhere, so the
            // magnitude found is 0.
            var found = new ThreePointCalibration(2 * Math.PI / 3).CalcMagnitude(0, 10, 10, 10, 10, out _);

            Assert.Equal(0, found.Magnitude);
        }
    }

}
