using System;
using System.Collections.Generic;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;

namespace BatteryTest.Tests;

/// <summary>The host's shared options as the battery test and its report read them (the host registers its own).</summary>
internal sealed class TestOptions : ICommonOptions
{
    private readonly Dictionary<string, Option> options = new()
    {
        ["PageType"] = new StringOption("PageType", string.Empty),     // the paper a report was last printed on
    };

    public bool Valid { get; set; } = true;
    public int Count => options.Count;
    public IEnumerable<string> Keys => options.Keys;
    /// <summary>
    /// Metric for every test, so the temperature reads "22°C" and the results show in metric units.
    /// </summary>
    public MeasurementSystems MeasurementSystemValue => MeasurementSystems.Metric;
    public Option Option(string key) => options.TryGetValue(key, out Option o) ? o : null;
    public bool Contains(string optionName) => options.ContainsKey(optionName);

    public bool TryGetOption<T>(string key, out T option) where T : Option
    {
        // An option stored under the key but of another type gives false, the same as a missing
        // key.
        option = options.TryGetValue(key, out Option o) ? o as T : null;
        return option != null;
    }

    public bool TryGetOption(string key, out Option option) => options.TryGetValue(key, out option);
    /// <summary>
    /// These throw, so a call that reaches one fails the test instead of reading a made-up value.
    /// </summary>
    public T GetOptionValueOrDefaultValue<T>(string key, T defaultValue) => throw new NotSupportedException();
    public object GetOptionValueOrDefaultValue(string key, object defaultValue) => throw new NotSupportedException();
    public void ResetAllOptionsToDefaultValues() => throw new NotSupportedException();
    public bool TryGetOptionValue<T>(string key, out T value) => throw new NotSupportedException();
    public bool TryGetOptionValue(string key, out object value) => throw new NotSupportedException();
}
