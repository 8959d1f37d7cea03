using System;
using BatteryTest.Batteries;

/// <summary>
/// A class that converts between battery rating units.
/// </summary>
internal sealed class UnitConverter
{
    /// <summary>
    /// Convert the old battery rating into a different unit of measure.
    /// </summary>
    /// <param name="oldUnit"></param>
    /// <param name="newUnit"></param>
    /// <param name="capacity"></param>
    /// <returns></returns>
    /// <exception cref="NotImplementedException"></exception>
    public static int ConvertRating(BatteryRatingUnits oldUnit, BatteryRatingUnits newUnit, int capacity)
    {
        // This compares references, not names. Two separate instances with equal names skip this
        // check.
        if (oldUnit == newUnit)
        {
            return capacity;
        }

        // Name checks are case-sensitive, and any pair not listed below throws
        // NotImplementedException.
        if (oldUnit.Name == "CCA" && newUnit.Name == "Ah")
        {
            return (int)(capacity / 4.3f);
        }

        if (oldUnit.Name == "CCA" && newUnit.Name == "RC")
        {
            return (int)(capacity / 4.3f * 4f);
        }

        if (oldUnit.Name == "Ah" && newUnit.Name == "CCA")
        {
            return (int)(capacity * 4.3f);
        }

        if (oldUnit.Name == "Ah" && newUnit.Name == "RC")
        {
            // For example, 50 Ah gives 200 RC.
            return (int)(capacity * 4f);
        }

        if (oldUnit.Name == "RC" && newUnit.Name == "CCA")
        {
            return (int)(capacity / 4f * 4.3f);
        }

        if (oldUnit.Name == "RC" && newUnit.Name == "Ah")
        {
            // The cast truncates toward zero, so 90 RC gives 22 Ah rather than 22.5.
            return (int)(capacity / 4f);
        }

        throw new NotImplementedException();
    }
}
