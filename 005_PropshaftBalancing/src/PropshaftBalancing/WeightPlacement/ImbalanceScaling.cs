using System;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.WeightPlacement
{
    /// <summary>
    /// Provides various scaling routines to scale imbalance values.
    /// </summary>
    public static class ImbalanceScaling
    {
        /// <summary>
        /// Returns a string representation of the <see cref="ImbalanceMagUnit"/>.
        /// </summary>
        /// <param name="unit">The unit for the imbalance magnitudes.</param>
        /// <returns>The unit description.</returns>
        public static string GetImbalanceUnitString(ImbalanceMagUnit unit)
        {
            // Any value outside the three defined units throws.
            return unit switch
            {
                ImbalanceMagUnit.Grams => "g",
                ImbalanceMagUnit.GramCentimeters => "g·cm",
                ImbalanceMagUnit.GramMillimeters => "g·mm",
                _ => throw new InvalidOperationException("Unknown imbalance magnitude unit")
            };
        }

        /// <summary>
        /// Scales the imbalance magnitude given in weight measured in grams and diameter of the component using the selected unit.
        /// </summary>
        /// <param name="weightInGrams">The imbalance weight in grams.</param>
        /// <param name="unit">The unit for the imbalance magnitudes.</param>
        /// <param name="diameterInMillimeters">The diameter in <b>millimeters</b>.</param>
        /// <returns>The scaled imbalance magnitude.</returns>
        public static double WeightToScaledImbalance(double weightInGrams, ImbalanceMagUnit unit, double diameterInMillimeters)
        {
            // The imbalance lever arm is the radius, half the given diameter. For example, 100 mm
            // gives 50 mm.
            double radiusInMillimeters = diameterInMillimeters / 2.0;
            // For example, 10 g on a 200 mm diameter gives 10 g, 1000 g·mm, or 100 g·cm (radius
            // divided by 10 for centimeters).
            return unit switch
            {
                ImbalanceMagUnit.Grams => weightInGrams,
                ImbalanceMagUnit.GramCentimeters => weightInGrams * (radiusInMillimeters / 10.0),
                ImbalanceMagUnit.GramMillimeters => weightInGrams * radiusInMillimeters,
                _ => throw new InvalidOperationException("Unknown imbalance magnitude unit")
            };
        }

        /// <summary>
        /// Scales the imbalance magnitude given in weight measured in grams and diameter of the component using the selected unit.
        /// </summary>
        /// <param name="scaledImbalance">The imbalance magnitude in <paramref name="unit"/>.</param>
        /// <param name="unit">The unit for the imbalance magnitudes.</param>
        /// <param name="diameterInMillimeters">The diameter in <b>millimeters</b>.</param>
        /// <returns>The scaled imbalance magnitude in grams.</returns>
        public static double ScaledImbalanceToWeightInGrams(double scaledImbalance, ImbalanceMagUnit unit, double diameterInMillimeters)
        {
            // This is the inverse of WeightToScaledImbalance. With a zero diameter, the two
            // radius-based units divide by zero and give Infinity, or NaN for a zero imbalance.
            // Grams are unaffected.
            double radiusInMillimeters = diameterInMillimeters / 2.0;
            return unit switch
            {
                ImbalanceMagUnit.Grams => scaledImbalance,
                ImbalanceMagUnit.GramCentimeters => scaledImbalance / (radiusInMillimeters / 10.0),
                ImbalanceMagUnit.GramMillimeters => scaledImbalance / radiusInMillimeters,
                _ => throw new InvalidOperationException("Unknown imbalance magnitude unit")
            };
        }
    }
}
