using System.Collections.Generic;

/// <summary>
/// The battery test's fixed strings, by id.
/// </summary>
internal static class EmbeddedStrings
{
    private static readonly Dictionary<int, string> strings = new()
    {
        [897] = " ({0} %)",                               // after "Charging": the charging status in percent
        [4549] = "BatteryTestForm.cs",
        [4640] = "OnAnalysisComplete",
        [4650] = "Battery test analysis complete",
        [5393] = "_textView.Groups3",                     // result groups of the list: extended drop
        [5473] = "_textView.Groups2",                     // charging
        [5530] = "_textView.Groups",                      // battery
        [5555] = "_textView.Groups1",                     // starter motor
        [6314] = " %",
        [6365] = "°C",
        [6403] = "BatteryRatingUnit",
        [7126] = "Tag",
        [8001] = "_startStopButton",
        [8171] = "_ratingUnitComboBox",
    };

    public static string GetString(int id) => strings[id];
}
