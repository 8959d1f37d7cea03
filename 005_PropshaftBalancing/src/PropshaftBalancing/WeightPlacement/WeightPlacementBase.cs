using System.Globalization;
using PropshaftBalancing.Config.Interfaces;

namespace PropshaftBalancing.WeightPlacement;

/// <summary>
/// Base implementation for weight placement calculations.
/// </summary>
public class WeightPlacementBase
{
    /// <summary>
    /// Creates a new weight placement base with the specified configuration.
    /// </summary>
    /// <param name="config">Configuration interface providing balance settings.</param>
    public WeightPlacementBase(IBalanceConfig config) => Config = config;

    /// <summary>
    /// Configuration interface providing access to balance settings.
    /// </summary>
    protected IBalanceConfig Config { get; }

    /// <summary>
    /// Formats a weight value for display.
    /// </summary>
    /// <param name="weightInGrams">Weight in grams (standard unit).</param>
    /// <returns>Formatted weight string.</returns>
    public virtual string FormatWeight(double weightInGrams)
    {
        // Two decimals in the current culture, so 12.5 shows as "12.50" or "12,50" depending on
        // the user's locale.
        return weightInGrams.ToString("F2", CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Formats an imbalance value with the proper scaling for the configured unit.
    /// </summary>
    /// <param name="weightInGrams">The weight in grams being measured.</param>
    /// <returns>Formatted imbalance string for display.</returns>
    public virtual string FormatImbalance(double weightInGrams)
    {
        // Use ImbalanceScaling for correct unit handling
        double scaledImbalance = ImbalanceScaling.WeightToScaledImbalance(weightInGrams, this.Config.MagUnit, this.Config.Diameter);

        // Build format string with proper unit suffix
        string unitString = ImbalanceScaling.GetImbalanceUnitString(this.Config.MagUnit);

        return $"{scaledImbalance.ToString("F2", CultureInfo.CurrentCulture)}{unitString}";
    }

    /// <summary>
    /// Formats an imbalance value without scaling (displays raw imbalance).
    /// </summary>
    /// <param name="imbalance">The imbalance value to format.</param>
    /// <returns>Formatted imbalance string without scaling.</returns>
    public virtual string FormatImbalanceNoScale(double imbalance)
    {
        // The value is printed as given but still gets the configured unit suffix, so callers must
        // pass a value already in that unit.
        string unit = ImbalanceScaling.GetImbalanceUnitString(this.Config.MagUnit);

        return $"{imbalance.ToString("F2", CultureInfo.CurrentCulture)}{unit}";
    }

    /// <summary>
    /// Determines if the calculated imbalance is above the high threshold.
    /// </summary>
    /// <param name="weightInGrams">Weight in grams to check.</param>
    /// <returns>True if imbalance exceeds high threshold.</returns>
    public bool IsFinalImbalanceTooHigh(double weightInGrams)
    {
        double imbalanceValue = WeightToImbalance(weightInGrams);
        // This compares the scaled value in the configured unit, not grams, and the comparison is
        // strict, so a value exactly at the high threshold does not count as too high.
        return imbalanceValue > this.Config.InbalanceHighThresh;
    }

    /// <summary>
    /// Determines if the calculated imbalance is below the low threshold.
    /// </summary>
    /// <param name="weightInGrams">Weight in grams to check.</param>
    /// <returns>True if imbalance is below low threshold.</returns>
    public bool IsFinalImbalanceTooLow(double weightInGrams)
    {
        double imbalanceValue = WeightToImbalance(weightInGrams);
        // This comparison is also strict, so a value equal to the low threshold is not too low,
        // and a value between the two thresholds makes both checks false.
        return imbalanceValue < this.Config.InbalanceLowThresh;
    }

    /// <summary>
    /// Converts weight to imbalance using configured scaling.
    /// </summary>
    /// <param name="weight">Weight in grams.</param>
    /// <returns>Scaled imbalance in configured units.</returns>
    private double WeightToImbalance(double weight)
    {
        // This uses the same scaling as FormatImbalance, so the threshold checks judge the value
        // that method displays, before its two-decimal rounding.
        return ImbalanceScaling.WeightToScaledImbalance(weight, this.Config.MagUnit, this.Config.Diameter);
    }
}
