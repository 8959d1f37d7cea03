using System.Linq;
using System.Reflection;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    [Collection("host")]
    public sealed class VehicleDatabaseTests
    {
        private readonly Host host;

        public VehicleDatabaseTests(Host host) => this.host = host;

        // N8: a vehicle the editor adds to the user database is saved, and the database loads it back as the plug-in starts.
        [Fact]
        public void N08_ASavedVehicleLoadsBackWithItsGearsAndTyres()
        {
            var plugIn = host.OpenPlugIn();
            var settings = host.Ui(() => (VibrationSettings)typeof(VibrationAnalyser).GetField("vibrationSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plugIn));
            var lookup = settings.TireCorrectionFactorLookup;
            var made = new Powertrain(
                new Model("Testmake", "Roadster", "RS-1"),
                new Engine("T20", EngineType.Petrol, 4, EngineConfiguration.Inline),
                new Transmission(new[] { 3.5, 2.1, 1.4, 1.0, 0.8 }, new EndGearRatios(3.9, 1, 1, 1), "M5", TransmissionGearType.Manual),
                new Tire(225, 40, 18, lookup),
                new Tire(245, 35, 19, lookup));

            var database = new PowertrainCollection(settings);
            Assert.True(database.AddDistinct(made));
            database.SaveXml();

            var loaded = new PowertrainCollection(settings).Find("Testmake", "Roadster", "RS-1", "T20", "M5");
            Assert.NotNull(loaded);
            Assert.Equal(new[] { 3.5, 2.1, 1.4, 1.0, 0.8 }, loaded.Transmission.GearRatios.ToArray());
            Assert.Equal(3.9, loaded.Transmission.FinalDriveRatio1to4);
            Assert.Equal(4, loaded.Engine.CylinderCount);
            Assert.Equal("225/40 R18", loaded.FrontTire.ToString());
            Assert.Equal("245/35 R19", loaded.RearTire.ToString());
        }
    }
}
