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

            // 225 mm × 40 % = 90 mm, which is 3.543 in.
            double sideWall = 225 * 0.40 / 25.4;
            Assert.Equal(sideWall, tire.SideWallHeight, 6);
            // Two sidewalls on an 18 in rim give 25.087 in.
            Assert.Equal(18 + 2 * sideWall, tire.Diameter, 6);
            // π × 25.087 in ÷ 12 = 6.568 ft.
            Assert.Equal(Math.PI * (18 + 2 * sideWall) / 12, tire.Circumference, 6);
            Assert.Equal("225/40 R18", tire.ToString());
        }

        // N8: a metric size typed in the vehicle editors gives width, profile and rim (the pattern asked for "//" where
        // the slash and spaces go, and Create read groups it did not name)
        [Theory]
        [InlineData("225/40R18", 225, 40, 18)]
        [InlineData("225/40 R18", 225, 40, 18)]
        public void TyreSizesAreRead(string size, int width, int profile, double rim)
        {
            // Sizes with and without the space before R are both valid.
            Assert.True(Tire.Validate(size));
            var tire = Tire.Create(size, new TireCorrectionFactorsLookup(1.0));
            Assert.Equal((width, profile, rim), (tire.Width, tire.Profile, tire.RimDiameter));
        }

        // N8: a size typed without one of its numbers is no tyre size (the pattern took it, and Create threw reading the
        // missing number)
        [Theory]
        [InlineData("225/40 R")]
        [InlineData("R18")]
        public void IncompleteTyreSizesAreNotValid(string size)
        {
            // One size lacks the rim; the other lacks width and profile.
            Assert.False(Tire.Validate(size));
        }

        [Fact]
        public void TyreSizesWithoutACorrectionTakeTheDefaultFactor()
        {
            var lookup = new TireCorrectionFactorsLookup(0.97);

            Assert.True(lookup.IsEnabled);
            // The lookup's default factor, 0.97, applies to a size with no entry of its own.
            Assert.Equal(0.97, new Tire(205, 55, 16, lookup).TireCorrection);
        }
    }
}
