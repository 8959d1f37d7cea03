using System;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// Localization type converter for enum types of the application.
    /// </summary>
    public class NvhEnumLocalizationConverter : QuavoRix.Globalization.EnumLocalizationTypeConverter
    {
        /// <summary>
        /// The constructor of the <see cref="NvhEnumLocalizationConverter"/> class.
        /// </summary>
        /// <param name="type">the type that will be converted</param>
        public NvhEnumLocalizationConverter(Type type)
            : base(Properties.Resources.ResourceManager, type)
        {
        }
    }

}
