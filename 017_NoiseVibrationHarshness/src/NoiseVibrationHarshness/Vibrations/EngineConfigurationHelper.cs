/*
 * Converts EngineConfiguration values to and from their localized display strings through one
 * shared NvhEnumLocalizationConverter, giving a fixed list of choices and a reverse lookup from a
 * chosen string.
 */
namespace NoiseVibrationHarshness.Vibrations
{
    /// <summary>
    /// Small tool to handle EngineConfiguration and its localization.
    /// </summary>
    public static class EngineConfigurationHelper
    {
        private static readonly NvhEnumLocalizationConverter NvhEnumLocalizationConverter = new NvhEnumLocalizationConverter(typeof(EngineConfiguration));
        public static object[] GetEngineConfigurations()
        {
            // The array holds the strings for Inline, VConfiguration and Flat in that order, and
            // no other configurations are offered.
            var configurations = new object[3];
            configurations[0] = NvhEnumLocalizationConverter.ConvertTo(EngineConfiguration.Inline, typeof(string));
            configurations[1] = NvhEnumLocalizationConverter.ConvertTo(EngineConfiguration.VConfiguration, typeof(string));
            configurations[2] = NvhEnumLocalizationConverter.ConvertTo(EngineConfiguration.Flat, typeof(string));
            return configurations;
        }
        public static EngineConfiguration? FindKey(string resourceString)
        {
            // The converter's result is cast to a nullable EngineConfiguration, so a null result
            // comes back as null.
            return (EngineConfiguration?)NvhEnumLocalizationConverter.ConvertFrom(resourceString);
        }
    }
}
