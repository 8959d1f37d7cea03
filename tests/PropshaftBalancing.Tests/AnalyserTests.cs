using System;
using System.Linq;
using System.Numerics;
using PropshaftBalancing.Analyser;
using PropshaftBalancing.Analyser.NoPhase;
using PropshaftBalancing.Analyser.Strobe;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using Velbebex.Automotive.DSP;
using Xunit;

namespace PropshaftBalancing.Tests
{
    /// <summary>PB3: the analysers on captures of a shaft with a known imbalance.</summary>
    public class AnalyserTests
    {
        private const int Samples = 65536;

        public AnalyserTests() => Ipp.Register();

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

        private static double Degrees(double radians) => (ProcessingFunctions.RadianToDegree(radians) % 360 + 360) % 360;

        [Fact]
        public void StrobeAnalyserFindsTheCorrectionOfAKnownImbalance()
        {
            var shaft = new Shaft();
            var imbalance = Shaft.Weight(6, 100);
            var analyser = (StrobeBalanceAnalyser)BalancingAnalyserFactory.Create(a => a(), new TextView(), Nuts(new NutStrobeBalancingConfig()));
            var feed = new CaptureFeed(analyser);
            var steps = analyser.StepController.Steps.ToList();

            analyser.StepController.StartStep(steps[0]);
            feed.FeedUntil(() => shaft.Vibration(imbalance, Samples), () => null, () => shaft.Strobe(Samples), () => steps[0].Finished);
            var withTrial = imbalance + Complex.FromPolarCoordinates(10, analyser.WeightPlacementPoints.Single(p => !string.IsNullOrEmpty(p.Weight)).Phase);
            analyser.StepController.StartStep(steps[1]);
            feed.FeedUntil(() => shaft.Vibration(withTrial, Samples), () => null, () => shaft.Strobe(Samples), () => steps[1].Finished);

            var correction = analyser.CurrentPhasePoints[BalancingVectorType.Test].Vector;
            Assert.InRange(correction.Magnitude, 5.7, 6.3);
            Assert.InRange(Degrees(correction.Phase), 277, 283);
            Assert.InRange(analyser.CurrentRPM, 1490, 1510);
            Assert.Equal(["5", "6"], analyser.WeightPlacementPoints.Where(p => !string.IsNullOrEmpty(p.Weight)).Select(p => p.Label));
        }
    }

}
