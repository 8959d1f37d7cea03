using System.Runtime.CompilerServices;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// Conversions between speed units.
    /// </summary>
    public static class UnitConversion
    {
        /// <summary>
        /// Converts miles per hour to kilometers per hour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ConvertMilesPerHourToKilometersPerHour(this double value)
        {
            // The double and float overloads read separate ConstantProvider slots. Changing one
            // factor does not change the other, so the two overloads can drift apart.
            return value * ConstantProvider.itk(4);
        }

        /// <summary>
        /// Converts miles per hour to kilometers per hour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float ConvertMilesPerHourToKilometersPerHour(this float value)
        {
            return value * ConstantProvider.itj(3);
        }

        /// <summary>
        /// Converts kilometers per hour to miles per hour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ConvertKilometersPerHourToMilesPerHour(this double value)
        {
            // This divides by the factor the matching overload multiplies by, so converting there
            // and back returns the input up to rounding.
            return value / ConstantProvider.itk(4);
        }

        /// <summary>
        /// Converts kilometers per hour to miles per hour.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static float ConvertKilometersPerHourToMilesPerHour(this float value)
        {
            return value / ConstantProvider.itj(3);
        }
    }
}
