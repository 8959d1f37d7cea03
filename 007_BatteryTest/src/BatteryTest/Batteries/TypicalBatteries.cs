using System.Collections.Generic;
using BatteryTest.Batteries;

/// <summary>
/// A class which holds information about the typical characteristics
/// of 12 volt certified batteries.
/// </summary>
internal static class BatteryFixtures
{
    /// <summary>
    /// The first typical battery.
    /// </summary>
    public static readonly Battery PrimaryBattery = new("Spark")
    {
        BadCell = 0,
        StateOfChargeTable = [
            new VoltageStateOfCharge(12.10, 0.0),
            new VoltageStateOfCharge(12.45, 34.2),
            new VoltageStateOfCharge(12.60, 53.4),
            new VoltageStateOfCharge(12.75, 81.3),
            new VoltageStateOfCharge(12.85, 100.0)
        ]
    };

    /// <summary>
    /// The second typical battery.
    /// </summary>
    public static readonly Battery SecondaryBattery = new("Forty Four")
    {
        BadCell = 0,
        StateOfChargeTable = [
            new VoltageStateOfCharge(12.15, 0.0),
            new VoltageStateOfCharge(12.50, 34.2),
            new VoltageStateOfCharge(12.65, 53.4),
            new VoltageStateOfCharge(12.80, 81.3),
            new VoltageStateOfCharge(12.90, 100.0)
        ]
    };

    /// <summary>
    /// Both getters return these same list instances, so any change a caller makes to them is seen
    /// by every other caller.
    /// </summary>
    private static readonly List<Battery> _knownTypicalBatteries = [PrimaryBattery, SecondaryBattery];

    /// <summary>
    /// Order matters: "CCA" must stay at index 2 to match BatteryRatingUnits.CCA. UnitConverter
    /// matches these entries by Name, so names must stay spelled exactly as here.
    /// </summary>
    private static readonly List<BatteryRatingUnits> _knownUnits =
      [
        new BatteryRatingUnits()
        {
          // Each entry's MinimumVoltage gives the lowest voltage under load for that rating, from
          // 11.9 V for Ah down to 7.5 V for CCA.
          Name = "Ah",
          LegacyNumber = 0,
          MinimumVoltage = 11.9
        },
        new BatteryRatingUnits()
        {
          Name = "RC",
          LegacyNumber = 2,
          MinimumVoltage = 10.5
        },
        new BatteryRatingUnits()
        {
          Name = "CCA",
          LegacyNumber = 1,
          MinimumVoltage = 7.5
        }
      ];

    /// <summary>
    /// Get the list of known typical batteries.
    /// </summary>
    /// <returns></returns>
    public static List<Battery> GetBatteries() => _knownTypicalBatteries;

    /// <summary>
    /// Get the list of known battery rating units.
    /// </summary>
    /// <returns></returns>
    public static List<BatteryRatingUnits> GetRatingUnits() => _knownUnits;
}
