using System;
using System.Globalization;
using System.Linq;
using PropshaftBalancing.Config;
using PropshaftBalancing.Config.Interfaces;
using PropshaftBalancing.WeightPlacement;
using Velbebex.Automotive.DSP;
using Xunit;

namespace PropshaftBalancing.Tests
{
    /// <summary>PB3: where the correction weights go for a known imbalance.</summary>
    public class WeightPlacementTests
    {
        private static double Radians(double degrees) => degrees * Math.PI / 180;

        /// <summary>
        /// Formatted in the current culture, so the decimal separator matches the weight strings
        /// being compared.
        /// </summary>
        private static string Grams(double grams) => grams.ToString("F2", CultureInfo.CurrentCulture);

        [Fact]
        public void NutsSplitAnImbalanceBetweenTheTwoNearestBoltsWithTheWeightsAvailable()
        {
            // Six bolts 60° apart, numbered from 1. Nuts come in 2 g and 5 g, and at most three
            // can be stacked on one bolt.
            var placement = new NutWeightPlacement(new NutStrobeBalancingConfig
            {
                NumberOfPositions = 6, StartNumber = 1, SplitWeights = true, MaxNumberOfNutsToStack = 3,
                AvailableWeights = [2, 5], TrialWeight = 10, MagUnit = ImbalanceMagUnit.Grams
            });

            // A 6 g imbalance at 280° lies between the bolts at 240° and 300°. So it is split
            // between bolts 5 and 6 only.
            placement.SetCalibrationVector(Vector.PolarVector(Radians(280), 6));

            var placed = placement.Weights.Where(p => !string.IsNullOrEmpty(p.Weight)).ToList();
            Assert.Equal(["5", "6"], placed.Select(p => p.Label));
            // By the sine rule, each bolt takes 6·sin(angle to the other bolt)/sin 60°. Bolt 5
            // gets 6·sin20°/sin60° ≈ 2.37 g and bolt 6 gets 6·sin40°/sin60° ≈ 4.45 g.
            Assert.Equal(6 * Math.Sin(Radians(20)) / Math.Sin(Radians(60)), placed[0].IdealWeight, 6);
            Assert.Equal(6 * Math.Sin(Radians(40)) / Math.Sin(Radians(60)), placed[1].IdealWeight, 6);
            // 2.37 g is nearest a single 2 g nut. 4.45 g is nearer two 2 g nuts (4 g) than one 5 g
            // nut.
            Assert.Equal([Grams(2), Grams(4)], placed.Select(p => p.Weight));
        }

        [Fact]
        public void TrialWeightGoesOnTheBoltNearestTheAngleAndComesOffAgain()
        {
            var placement = new NutWeightPlacement(new NutStrobeBalancingConfig
            {
                NumberOfPositions = 4, StartNumber = 1, NumberingDirection = NumberingDirection.CounterClockwise,
                AvailableWeights = [5], TrialWeight = 10, MagUnit = ImbalanceMagUnit.Grams
            });

            // Four bolts 90° apart, counted counter-clockwise. The bolt nearest 100° is at 90°,
            // and the angle comes back as -270°, which points the same way.
            var angle = placement.SetTrialAngle(Radians(100));

            Assert.Equal(-Radians(270), angle, 9);
            Assert.Equal("4", placement.Weights.Single(p => !string.IsNullOrEmpty(p.Weight)).Label);
            // Taking the trial weight off leaves every bolt's weight string empty.
            placement.RemoveTrial();
            Assert.All(placement.Weights, p => Assert.Empty(p.Weight));
        }

        [Fact]
        public void JubileeClipSplitsTheCorrectionIntoTwoEqualWeightsEitherSide()
        {
            var placement = new JubileeWeightPlacement(new JubileeStrobeBalanceConfig { TrialWeight = 5, AngleUnit = ImbalanceAngleUnit.Degrees });

            placement.SetCalibrationVector(Vector.PolarVector(Radians(100), 6));

            // Two equal 5 g weights at ±spread give 2·5·cos(spread) = 6 g. So spread = acos(0.6) ≈
            // 53.13°, and the phases are about 46.87° and 153.13°.
            var spread = Math.Acos(6 / (2.0 * 5));
            Assert.Equal(Radians(100) - spread, placement.Weights[0].Phase, 9);
            Assert.Equal(Radians(100) + spread, placement.Weights[1].Phase, 9);
            // Only the leading digits are compared; the unit text after them is dropped.
            Assert.Equal(["50", "150"], placement.Weights.Select(p => new string(p.Label.TakeWhile(char.IsDigit).ToArray())));
        }
    }
}
