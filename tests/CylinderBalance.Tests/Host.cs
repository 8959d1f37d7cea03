using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MelnoZa;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using MelnoZa.Common.Security;
using Velbebex;

namespace CylinderBalance.Tests
{
    /// <summary>
    /// What the host sets up before a plug-in runs: its Bootstrap registers the managed IPP classes of 004; the
    /// features are the host's own (read from its assembly, which a test run has not as the entry assembly; they
    /// grant no licence); the user's data go to a folder of the test run's own. The shared options stand in for
    /// the host's CommonOptions, which lack the "PageType" every report reads (see the issue note).
    /// </summary>
    internal static class Host
    {
        private sealed class SharedOptions : ICommonOptions
        {
            private readonly Dictionary<string, Option> options = new Dictionary<string, Option>
            {
                ["PageType"] = new StringOption("PageType", string.Empty),
            };

            public bool Valid { get; set; }
            public int Count => options.Count;
            public IEnumerable<string> Keys => options.Keys;
            public MeasurementSystems MeasurementSystemValue => MeasurementSystems.Metric;
            public Option Option(string key) => options[key];
            public T GetOptionValueOrDefaultValue<T>(string key, T defaultValue) => TryGetOptionValue(key, out T value) ? value : defaultValue;
            public object GetOptionValueOrDefaultValue(string key, object defaultValue) => GetOptionValueOrDefaultValue<object>(key, defaultValue);
            public void ResetAllOptionsToDefaultValues() { }
            public bool TryGetOption<T>(string key, out T option) where T : Option { option = options.TryGetValue(key, out var o) ? o as T : null; return option != null; }
            public bool TryGetOption(string key, out Option option) => options.TryGetValue(key, out option);
            public bool TryGetOptionValue<T>(string key, out T value) { value = options.TryGetValue(key, out var o) && o.Value is T t ? t : default; return options.ContainsKey(key) && options[key].Value is T; }
            public bool TryGetOptionValue(string key, out object value) => TryGetOptionValue<object>(key, out value);
            public bool Contains(string optionName) => options.ContainsKey(optionName);
        }

        static Host()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "CylinderBalance.Tests." + Guid.NewGuid().ToString("N")));
            var features = new FeaturesLookup(typeof(HellCatMain).Assembly.GetManifestResourceStream("VelbebexFeatures.xml"), null);
            typeof(FeaturesLookup).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new Lazy<FeaturesLookup>(() => features));
            Bootstrap.RegisterTypes();
            var shared = new SharedOptions();
            SimpleIoC.RegisterSingleton<ICommonOptions>((type, args) => shared);
        }

        public static void Ensure()
        {
        }
    }
}
