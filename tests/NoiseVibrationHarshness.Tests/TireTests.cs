using System;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.VehicleDetails;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    // The wheel orders of the analysis are road speed over the tyre's circumference (N4).
    public class TireTests
    {
        [Fact]
        public void MetricTyreGivesItsDiameterAndCircumferenceInInchesAndFeet()
        {
            var tire = new Tire(225, 40, 18, new TireCorrectionFactorsLookup(1.0));

            double sideWall = 225 * 0.40 / 25.4;
            Assert.Equal(sideWall, tire.SideWallHeight, 6);
            Assert.Equal(18 + 2 * sideWall, tire.Diameter, 6);
            Assert.Equal(Math.PI * (18 + 2 * sideWall) / 12, tire.Circumference, 6);
            Assert.Equal("225/40 R18", tire.ToString());
        }

        [Fact]
        public void TyreSizesWithoutACorrectionTakeTheDefaultFactor()
        {
            var lookup = new TireCorrectionFactorsLookup(0.97);

            Assert.True(lookup.IsEnabled);
            Assert.Equal(0.97, new Tire(205, 55, 16, lookup).TireCorrection);
        }
    }
}
