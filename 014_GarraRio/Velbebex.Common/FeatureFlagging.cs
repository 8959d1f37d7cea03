using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Velbebex.Services.FeatureFlagging
{
    public enum FeatureName
    {
        CrashGeneratorToolbar,
        EnableApmCrashGeneratorControl,
        ExtendedVehicleDetails,
        Guided,
        UsageMetricState,
        ViewportGridWidthMultiplier
    }

    /// <summary>
    ///     Feature flags set in the application's configuration file (the &lt;appSettings&gt; of
    ///     GarraRio.Wpf.dll.config beside the program, keys "FeatureFlag.&lt;name&gt;").
    /// </summary>
    public static class FeatureFlag
    {
        private const string KeyPrefix = "FeatureFlag.";
        private static IReadOnlyDictionary<string, string> values = new Dictionary<string, string>();

        public static void RegisterAppConfigFeaturesFlagProvider()
        {
            values = AppConfig.ReadAppSettings()
                .Where(pair => pair.Key.StartsWith(KeyPrefix, StringComparison.Ordinal))
                .ToDictionary(pair => pair.Key.Substring(KeyPrefix.Length), pair => pair.Value, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The configured value, or an empty string when the flag is not set.</summary>
        public static string GetValue(FeatureName name)
        {
            return values.TryGetValue(name.ToString(), out var value) ? value : string.Empty;
        }

        public static bool IsEnabled(FeatureName name, bool defaultValue = false)
        {
            return bool.TryParse(GetValue(name), out var enabled) ? enabled : defaultValue;
        }
    }

    /// <summary>Reads the &lt;appSettings&gt; of the application's configuration file.</summary>
    public static class AppConfig
    {
        public static IEnumerable<KeyValuePair<string, string>> ReadAppSettings()
        {
            var path = Path.Combine(AppContext.BaseDirectory, typeof(AppConfig).Assembly.GetName().Name + ".dll.config");
            if (!File.Exists(path))
                return Enumerable.Empty<KeyValuePair<string, string>>();

            return XDocument.Load(path).Root?.Element("appSettings")?.Elements("add")
                       .Select(e => new KeyValuePair<string, string>((string)e.Attribute("key") ?? string.Empty, (string)e.Attribute("value") ?? string.Empty))
                       .ToList()
                   ?? Enumerable.Empty<KeyValuePair<string, string>>();
        }
    }
}

namespace Velbebex.Common.Types.Oem
{
    using Velbebex.Services.FeatureFlagging;

    /// <summary>Names of the OEM features.</summary>
    public static class FeaturesConstants
    {
        public const string OEMGLOBALREPORT = "OEMGLOBALREPORT";
    }

    /// <summary>
    ///     The features of this OEM build, set in the configuration file as "Oem.&lt;name&gt;"; a feature
    ///     that is not named there has the caller's default.
    /// </summary>
    public static class AppFeatures
    {
        public const string DataWillBeLostWarningFeatureName = "DataWillBeLostWarning";

        public static bool FeatureSupported(string featureName, bool defaultValue)
        {
            foreach (var pair in AppConfig.ReadAppSettings())
                if (pair.Key == "Oem." + featureName && bool.TryParse(pair.Value, out var supported))
                    return supported;

            return defaultValue;
        }
    }
}
