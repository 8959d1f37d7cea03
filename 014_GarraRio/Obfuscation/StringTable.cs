using System.Collections.Generic;

namespace Converters
{
    /// <summary>
    ///     The strings that the obfuscator moved out of the code, by id: IoC labels, element and resource
    ///     names that must match the XAML, pack URIs, registry keys and log texts.
    /// </summary>
    internal static class StringTable
    {
        private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
        {
            // Startup, ApplicationLifetime, GarraRio (IoC labels)
            { 23769, "Startup" },
            { 23686, "Startup" },
            { 23613, "ApplicationLifetime" },
            { 23544, "GarraRio" },
            // FileConverter (CLI)
            { 23862, "Conversion finished: " },
            { 23135, "Save process reported a failure." },
            { 23054, "Saved successfully." },
            { 21906, "Command Line File Conversion Tool" },
            // NativeThemeResolver
            { 24270, @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize" },
            { 24422, "AppsUseLightTheme" },
        };

        public static string GetString(int id)
        {
            return Strings.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException($"StringTable has no string {id}");
        }
    }
}

namespace Lookups
{
    /// <summary>The same table under the name some views use.</summary>
    internal static class StringTable
    {
        public static string GetString(int id) => Converters.StringTable.GetString(id);
    }
}
