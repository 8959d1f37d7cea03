using System.IO;

namespace NoiseVibrationHarshness
{
    public partial class VehicleTypeDefinitions
    {
        /// <summary>The default vehicle type definitions that the automotive library embeds.</summary>
        private static Stream ResourceData()
        {
            return typeof(Velbebex.Automotive.VehicleTypeDefinitions.VehicleTypes).Assembly
                .GetManifestResourceStream("Velbebex.Automotive.VehicleTypeDefinitions.xml");
        }
    }

    /// <summary>The version of the NVH program, as older file names carry it.</summary>
    internal static class NoiseVibrationHarshnessProgram
    {
        public const string Version = "1.24";
    }
}
