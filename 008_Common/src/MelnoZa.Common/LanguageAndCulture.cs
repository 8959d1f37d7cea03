/*
 * Builds a table of the languages the application can show, once per process in the static
 * constructor. Each entry maps a display name to a culture name. The default culture comes from
 * the current culture, or from a forced LCID or the invariant culture when the app settings ask
 * for it. Then each culture-named subdirectory of the startup path that holds a satellite assembly
 * for this assembly adds one entry. GetDisplayNameForLanguageAndCulture builds the keys and
 * LanguageSupported searches the values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Velbebex.Common;

namespace MelnoZa.Common
{
    public static class LanguageAndCulture
    {
        public static readonly CultureInfo DefaultCulture;
        /// <summary>
        /// Keys are display names and values are culture names. Keys must be unique, so cultures
        /// with the same display name share one entry, which keeps the first culture added.
        /// </summary>
        public static readonly Dictionary<string, string> Languages;

        static LanguageAndCulture()
        {
            var cultureName = ConfigurationManager.AppSettings[EnvironmentKeys.KeyNameCulture];
            var forcedCultureLCID = ConfigurationManager.AppSettings[EnvironmentKeys.KeyForcedCultureLCID];
            DefaultCulture = new CultureInfo(CultureInfo.CurrentCulture.LCID);

            Languages = new Dictionary<string, string>();
            // The forced culture applies only when the culture setting equals the OS-default
            // value, ignoring case. A missing forced LCID falls back to the invariant culture, and
            // a non-numeric one makes int.Parse throw a FormatException out of the static
            // constructor.
            if (!string.IsNullOrEmpty(cultureName) && string.Equals(EnvironmentKeys.ValueForcedCultureLCIDOsDefault, cultureName, StringComparison.OrdinalIgnoreCase))
            {
                DefaultCulture = forcedCultureLCID != null
                    ? new CultureInfo(int.Parse(forcedCultureLCID, NumberStyles.Integer, CultureInfo.InvariantCulture))
                    : CultureInfo.InvariantCulture;
            }

            // The default culture is added before any directory is scanned, so it wins any
            // display-name clash with a culture found on disk.
            Languages.Add(GetDisplayNameForLanguageAndCulture(DefaultCulture), DefaultCulture.Name);

            foreach (var cultureDirectory in GetCultureDirectories(Application.StartupPath))
            {
                try
                {
                    CultureInfo culture = new CultureInfo(cultureDirectory);
                    // A neutral culture is swapped for a specific culture of the same language, so
                    // the Name stored below includes a region.
                    CultureInfo realCulture = (culture.IsNeutralCulture) ? GetSpecificCulture(culture) : culture;

                    // The result is discarded. The call only probes, throwing
                    // FileNotFoundException when the directory's culture has no satellite
                    // assembly, which skips that directory.
                    Assembly.GetExecutingAssembly().GetSatelliteAssembly(culture);

                    var displayName = GetDisplayNameForLanguageAndCulture(realCulture);
                    // For example, "en-GB" and "en-US" both become "English", so only the first of
                    // them is kept.
                    if (!Languages.ContainsKey(displayName))
                    {
                        Languages.Add(displayName, realCulture.Name);
                    }
                }
                catch (FileNotFoundException)
                {
                    //Culture not found or no satellite assembly present for the culture
                }
                catch (FileLoadException ex)
                {
                    Tracer.WriteWarning("Could not load assembly for culture " + cultureDirectory + ".", "", true, false);
                    Tracer.WriteExceptionAsWarning(ex, true);
                }
            }

            // An exception thrown here reaches callers as a TypeInitializationException on their
            // first use of the class.
            if (Languages.Count == 0 || !Languages.ContainsKey(GetDisplayNameForLanguageAndCulture(DefaultCulture)))
            {
                throw new ConfigurationErrorsException("No languages could be found to be added to one of the checkbox lists.");
            }
        }

        /// <summary>
        ///     This method will return the correct name of a language that can be displayed in a user interface.
        ///     This because not all localization cultures have World Wide (WW) support resources and can only have Region Specific (RS) support resources.
        ///     One example of this is when the Region Specific resources "en-GB" and "pt-BR" are provided, but there is no "en" and "pt"
        ///     respectively WW resources available.
        /// </summary>
        public static string GetDisplayNameForLanguageAndCulture(CultureInfo cultureInfo)
        {
            if (cultureInfo.Name == "nb")
            {
                return "Norsk Bokmål"; //.NET also has "Norsk" as a culture for "no" which will cause conflicts in our Languages-dictionary.
            }

            // These four cultures keep the region in parentheses, so es-MX gives "Español
            // (México)" rather than "Español".
            if (cultureInfo.Name.StartsWith("es-MX", StringComparison.OrdinalIgnoreCase) ||
                cultureInfo.Name.StartsWith("pl-PL", StringComparison.OrdinalIgnoreCase) ||
                cultureInfo.Name.StartsWith("ru-RU", StringComparison.OrdinalIgnoreCase) ||
                cultureInfo.Name.StartsWith("th-TH", StringComparison.OrdinalIgnoreCase)
                )
            {
                return ConvertFirstCharacterIntoUpperCase(cultureInfo.NativeName);
            }

            // Otherwise everything from the first '(' onward is cut and the rest trimmed, so
            // "English (United Kingdom)" becomes "English".
            int separatorIndex = cultureInfo.NativeName.IndexOf('(');
            return ConvertFirstCharacterIntoUpperCase((separatorIndex != -1) ? cultureInfo.NativeName.Substring(0, separatorIndex) : cultureInfo.NativeName).Trim();
        }

        public static string ConvertFirstCharacterIntoUpperCase(string value)
        {
            // Only the first character is upper-cased, using invariant rules, and an empty string
            // comes back unchanged.
            StringBuilder sb = new StringBuilder(value);
            if (sb.Length > 0)
            {
                sb[0] = Char.ToUpperInvariant(sb[0]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Finds out whether a given language is supported in the application.
        /// </summary>
        /// <param name="cultureName">Name of the culture.</param>
        /// <returns>true if supported</returns>
        public static bool LanguageSupported(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
            {
                return false;
            }

            // This is a linear scan with ordinal, case-sensitive equality, so "en-gb" does not
            // match "en-GB".
            foreach (var supportedCultureName in LanguageAndCulture.Languages.Values)
            {
                if (supportedCultureName == cultureName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Names are yielded lazily from three wildcard searches run one after another. A culture
        /// reached twice is caught by the constructor's ContainsKey check.
        /// </summary>
        private static IEnumerable<string> GetCultureDirectories(string startupPath)
        {
            DirectoryInfo di = new DirectoryInfo(startupPath);
            DirectoryInfo[] directories = di.GetDirectories("??-??");

            foreach (var dir in directories)
            {
                yield return dir.Name;
            }

            directories = di.GetDirectories("??-??-*");

            foreach (var dir in directories)
            {
                yield return dir.Name;
            }

            directories = di.GetDirectories("??-????-??"); //Chinese (zh-Hans|zh-Hant)

            foreach (var dir in directories)
            {
                yield return dir.Name;
            }
        }

        /// <summary>
        /// Returns the first specific culture in the framework's list whose two-letter language
        /// name equals the neutral culture's name, or the neutral culture itself when none matches.
        /// </summary>
        private static CultureInfo GetSpecificCulture(CultureInfo culture)
        {
            CultureInfo[] specificCultureDirectories = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            for (int i = 0; i < specificCultureDirectories.Length; i++)
            {
                CultureInfo specificCulture = specificCultureDirectories[i];
                if (specificCulture.TwoLetterISOLanguageName == culture.Name)
                {
                    return specificCulture;
                }
            }
            return culture;
        }
    }
}
