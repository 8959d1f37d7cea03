/*
 * Keeps the user's preferences as string key/value pairs in one shared instance, which is read
 * from an XML file in the local user data folder the first time it is used and falls back to
 * built-in defaults if that file is missing or not valid XML. LoadCommonOptions pushes the stored
 * strings into the common options resolved through SimpleIoC, turning them into enums, units,
 * booleans and make/model objects. Save does the reverse: it first copies the current option
 * values back into the dictionary as strings, then rewrites the whole file with one element per
 * key.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Configuration;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Xml;
using MelnoZa.Common.Audio;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using Velbebex;
using Velbebex.Common.Controls;
using Velbebex.Common.Preferences;
using static Velbebex.Common.VehicleLibrary;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik.Units;

namespace MelnoZa.Common
{
    /// <summary>
    ///     This class encapsulates the persisting and retrieving of a user's preferences.
    ///     The preferences are stored in an XML file in the local user data folder.
    /// </summary>
    /// <remarks>
    ///     Preference values are converted to strings for storage/retrieval.
    /// </remarks>
    public class Preferences
    {
        #region Static data members

        /// <summary>
        /// Lazy&lt;T&gt; built with only a factory is thread-safe by default, so Create runs at
        /// most once even if several threads read Instance at the same time.
        /// </summary>
        private static readonly Lazy<Preferences> LazyLoader =
            new Lazy<Preferences>(() => Create(Path.Combine(ApplicationPaths.LocalUserData, "Preferences.xml")));

        /// <summary>
        ///     Gets a value whether a user likes the warning dialogs to not be shown again.
        /// </summary>
        public bool ShowWarningOnNewTestSelection
        {
            get
            {
                // A missing key gives an empty string, which does not match, so the warning is
                // shown until something stores the text of DisablingWarnings.True; " TRUE " would
                // match once trimmed, because the check ignores case.
                return (string.Format($"{GetValue("DoNotShowThisAgain.NewTestSelection")}")
                           .Trim().Equals($"{DisablingWarnings.True}", StringComparison.OrdinalIgnoreCase) ==
                        false);
            }
            set
            {
                // The stored flag is the reverse of the property, so setting true stores the text
                // of DisablingWarnings.False.
                this["DoNotShowThisAgain.NewTestSelection"] =
                    (value ? $"{DisablingWarnings.False}" : $"{DisablingWarnings.True}");
            }
        }

        /// <summary>
        ///     Gets the singleton instance of this class.
        /// </summary>
        public static Preferences Instance
        {
            get { return LazyLoader.Value; }
        }

        /// <summary>
        ///     Gets or sets the <see cref="System.String" /> value for the specified key.
        /// </summary>
        /// <param name="key">The preference key.</param>
        /// <exception cref="KeyNotFoundException">The specified <paramref name="key" /> does not exist.</exception>
        public string this[string key]
        {
            // Reads the dictionary directly, so an unknown key throws KeyNotFoundException; use
            // GetValue to get a fallback instead.
            get { return _preferences[key]; }
            set { SetValue(key, value); }
        }

        #endregion

        #region Public methods

        /// <summary>
        ///     Reads the user's preferences on all common options and initializes them accordingly.
        /// </summary>
        public void LoadCommonOptions()
        {
            var commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();

            // LoadConfigurationValue changes nothing unless the key exists both in the preferences
            // and in the common options.
            LoadConfigurationValue("VehicleDataLanguage");
            // This key is always in the default set, so it is present even without a file, but the
            // stored text must be the name of a MeasurementSystems member for Parse to succeed.
            commonOptions.Option("MeasurementSystem").Value =
                Enum.Parse<MeasurementSystems>(GetValue("MeasurementSystem"));
            // A missing key falls back to the mph name and so selects Mph; any stored text other
            // than that name selects Kph.
            commonOptions.Option("RoadSpeedUnit").Value =
                GetValue("RoadSpeedUnit", RoadSpeedUnits.MphName) == RoadSpeedUnits.MphName
                    ? RoadSpeedUnits.Mph
                    : RoadSpeedUnits.Kph;
            // Only the exact text "Celsius", or a missing key, selects the Celsius unit;
            // "Fahrenheit" or any other text selects TemperatureF.
            commonOptions.Option("TemperatureUnit").Value = GetValue("TemperatureUnit", "Celsius") ==
                                                            "Celsius"
                                                                ? StaticUnits.Temperature
                                                                : StaticUnits.TemperatureF;

            var pressureUnit = GetValue("PressureUnit", "kPa");
            // "kPa" or a missing key selects Pressure and "psi" selects PressurePsi; any other
            // text, including "bar", selects PressureBar.
            commonOptions.Option("PressureUnit").Value = pressureUnit == "kPa"
                                                             ? StaticUnits.Pressure
                                                             : (pressureUnit == "psi"
                                                                 ? StaticUnits.PressurePsi
                                                                 : StaticUnits.PressureBar);

            LoadConfigurationValue("Market");
            LoadConfigurationValue("ModelYear");
            // The stored text is read as true only if, once trimmed, it equals "True" in any case.
            LoadBoolean("ShowUnsupportedSignals");
            LoadConfigurationValue("Region");

            if (ContainsKey("Make"))
            {
                var make = Make.Parse(GetValue("Make"));
                commonOptions.Option("Make").Value = make;

                // A model only means something for a known make, so Model is parsed only when Make
                // parsed to a value and a Model key is stored.
                if (make != null)
                {
                    if (ContainsKey("Model"))
                    {
                        commonOptions.Option("Model").Value = Model.Parse(make, GetValue("Model"));
                    }
                }
            }
        }

        /// <summary>
        ///     Saves the changes made to the preferences to storage.
        /// </summary>
        public void Save()
        {
            // Copies the live option values into the dictionary first, so the file records the
            // current selections and not what was loaded.
            SaveCommonOptions();

            // Overwrites any existing file; passing a null encoding makes XmlTextWriter write
            // UTF-8.
            using (var xw = new XmlTextWriter(_filePath, null))
            {
                xw.Formatting = Formatting.Indented;

                xw.WriteStartDocument();
                xw.WriteStartElement("Preferences");

                foreach (var key in _preferences.Keys)
                {
                    // Each key becomes an element name, so keys must be valid XML names for the
                    // file to be written and read back.
                    xw.WriteStartElement(key);
                    xw.WriteString(_preferences[key]);
                    xw.WriteEndElement();
                }

                xw.WriteEndElement();
                xw.WriteEndDocument();
            }
        }

        /// <summary>
        ///     Sets the <see cref="System.String" /> value for the specified key.
        /// </summary>
        /// <param name="key">The key of the value to set.</param>
        /// <param name="value">The value.</param>
        public void SetValue(string key, string value)
        {
            // Adds the key or replaces its value; the update lambda ignores the old value.
            _preferences.AddOrUpdate(key, value, (k, v) => value);
        }

        /// <summary>
        ///     Gets a value indicating whether the specified key is present in this preferences instance.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>A boolean indicating whether a value for the specified key is present.</returns>
        public bool ContainsKey(string key)
        {
            return _preferences.ContainsKey(key);
        }

        /// <summary>
        ///     Gets the <see cref="System.String" /> value for the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get.</param>
        /// <param name="defaultValue">The default value if the key is not found.</param>
        /// <returns>The value.</returns>
        /// <remarks>
        /// If <paramref name="defaultValue" /> is present, it is returned. If it is not
        /// present string.Empty will be returned.
        /// </remarks>
        public string GetValue(string key, string defaultValue = null)
        {
            if (!ContainsKey(key))
            {
                // A missing key gives the caller's default, or string.Empty when no default is
                // passed, so this method never returns null for a missing key.
                return (defaultValue == null) ? string.Empty : defaultValue;
            }
            else
            {
                return _preferences[key];
            }
        }

        /// <summary>
        ///     Resets the 'do not show this message again' value for each dialog to the initial value.
        /// </summary>
        public void ResetDoNotShowAgainDialogs()
        {
            // Removing the keys makes readers such as ShowWarningOnNewTestSelection fall back to
            // their missing-key result; the change reaches the file only on the next Save.
            foreach (string key in GetCurrentlyStoredDoNotShowThisAgainPreferenceKeys())
            {
                _preferences.TryRemove(key, out var value);
            }
        }

        /// <summary>
        ///     Gets the currently defined preference keys that start or end with "DoNotShowThisAgain".
        /// </summary>
        /// <returns>The currently defined preference keys that start or end with DoNotShowThisAgain.</returns>
        public IEnumerable<string> GetCurrentlyStoredDoNotShowThisAgainPreferenceKeys()
        {
            var result = new List<string>();
            // Loops over a snapshot of the dictionary, so other threads can change the live
            // dictionary while the loop runs.
            foreach (var preference in _preferences.ToImmutableDictionary())
            {
                // Both checks ignore case, so "Print.DoNotShowThisAgain" and
                // "DoNotShowThisAgain.NewTestSelection" are both picked up.
                if (preference.Key.ToLowerInvariant().EndsWith("DoNotShowThisAgain",
                    StringComparison.OrdinalIgnoreCase) ||
                    preference.Key.StartsWith("DoNotShowThisAgain", StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(preference.Key);
                }
            }

            return result;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Private, so the only way to get an instance is Create, which Instance calls once.
        /// </summary>
        private Preferences(ConcurrentDictionary<string, string> preferences, string filePath)
        {
            _preferences = preferences;
            _filePath = filePath;
        }

        private static ConcurrentDictionary<string, string> CreateDefaultPreferences()
        {
            string language;
            var result = new ConcurrentDictionary<string, string>();
            result.TryAdd("AutoPartsFilter", "Unknown");
            result.TryAdd("AutoPartsDescriptionFilter", string.Empty);
            result.TryAdd("AutoPartsPositionFilter", string.Empty);
            result.TryAdd("AutoPartsKeyFilter", string.Empty);
            result.TryAdd("AutoPartsCategoryFilter", string.Empty);
            result.TryAdd("AutoPartThumnailSize", string.Empty);
            result.TryAdd("AutoPartSortedColumn", string.Empty);
            // An empty or unsupported Language app setting falls back to the default culture's
            // name, so SelectedLanguage always holds a supported value.
            if (string.IsNullOrEmpty(language = ConfigurationManager.AppSettings["Language"]))
            {
                result.TryAdd("SelectedLanguage", LanguageAndCulture.DefaultCulture.Name);
            }
            else
            {
                if (LanguageAndCulture.LanguageSupported(language))
                {
                    result.TryAdd("SelectedLanguage", language);
                }
                else
                {
                    result.TryAdd("SelectedLanguage", LanguageAndCulture.DefaultCulture.Name);
                }
            }

            // The only default that LoadCommonOptions reads without a fallback of its own.
            result.TryAdd("MeasurementSystem", MeasurementSystems.Default.ToString());
       
            return result;
        }

        private static ConcurrentDictionary<string, string> LoadPreferences(string filePath)
        {
            // Starting from the defaults means any key the file leaves out keeps its default
            // value.
            var result = CreateDefaultPreferences();

            try
            {
                var xml = new XmlDocument();
                xml.Load(filePath);

                if (xml.DocumentElement != null)
                {
                    if (xml.DocumentElement.Name == "Preferences")
                    {
                        foreach (XmlNode key in xml.DocumentElement.ChildNodes)
                        {
                            if (key.Name == "SelectedLanguage")
                            {
                                // A saved language that is no longer supported is skipped, so the
                                // default chosen in CreateDefaultPreferences stays in place.
                                if (LanguageAndCulture.LanguageSupported(key.InnerText) == false)
                                {
                                    continue;
                                }
                            }

                            // Values from the file replace the defaults; if an element name
                            // appears twice, the later one wins.
                            result.AddOrUpdate(key.Name, key.InnerText, (k, v) => key.InnerText);
                        }

                        return result;
                    }
                }

                // A missing root, or a root not named Preferences, is handled the same way as
                // malformed XML.
                throw new XmlException("The preferences file is invalid.");
            }
            catch (XmlException)
            {
                // Null tells Create to use defaults instead; only XmlException is caught here.
                return null;
            }
        }

        private static Preferences Create(string filePath)
        {
            ConcurrentDictionary<string, string> dictionary = null;

            if (!File.Exists(filePath))
            {
                dictionary = CreateDefaultPreferences();
            }
            else
            {
                dictionary = LoadPreferences(filePath);

                if (dictionary == null)
                {
                    dictionary = CreateDefaultPreferences();
                }
            }

            // The file path is kept even when defaults were used, so the first Save creates the
            // file.
            return new Preferences(dictionary, filePath);
        }

        private void SaveCommonOptions()
        {
            // Stores the enum's text, which LoadCommonOptions later reads back with Enum.Parse.
            LoadOption("MeasurementSystem");

            // Road speed 
            LoadOption("RoadSpeedUnit");
            LoadOption("Market");
            LoadBooleanOption("ShowUnsupportedSignals");
            LoadOption("ModelYear");
            LoadOption("Make");
            LoadOption("Model");

            // Temperature
            var temperatureUnit = (
                    SimpleIoC.Current.Resolve<ICommonOptions>().Option("TemperatureUnit").Value
                    is TemperatureF)
                ? "Fahrenheit"
                : "Celsius";

            // Pressure
            var pressureObj = SimpleIoC.Current.Resolve<ICommonOptions>().Option("PressureUnit").Value;
            string pressureUnit;
            if (pressureObj is PressurePsi)
            {
                pressureUnit = "psi";
            }
            else
            {
                pressureUnit = (pressureObj is PressureBar) ? "bar" : "kPa";
            }

            var unitSelection =
                (Unit)SimpleIoC.Current.Resolve<ICommonOptions>().Option("RoadSpeedUnit").Value;
            var isMph = false;
            if (unitSelection != null)
            {
                // A null selection counts as kph; otherwise only a unit whose Base is Mph counts
                // as mph.
                isMph = (unitSelection.Base == RoadSpeedUnits.Mph);
            }

            var unitString = (isMph) ? RoadSpeedUnits.MphName : RoadSpeedUnits.KphName;

            // These run last so they replace the plain ToString values written earlier and store
            // the exact texts that LoadCommonOptions compares against.
            SetValue("TemperatureUnit", temperatureUnit);
            SetValue("PressureUnit", pressureUnit);
            SetValue("RoadSpeedUnit", unitString);
        }

        /// <summary>
        /// Copies an option's value into the preferences as text; an unknown option or a null value
        /// stores an empty string, so the key always exists after this call.
        /// </summary>
        private void LoadOption(string key)
        {
            if (SimpleIoC.Current.Resolve<ICommonOptions>().Contains(key))
            {
                if (SimpleIoC.Current.Resolve<ICommonOptions>().Option(key).Value != null)
                {
                    SetValue(key, SimpleIoC.Current.Resolve<ICommonOptions>().Option(key)
                        .Value.ToString() ?? string.Empty);
                    return;
                }
            }

            SetValue(key, string.Empty);
        }

        private void LoadBooleanOption(string key)
        {
            var commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();
            // Same result as LoadOption: an unknown option or a null value stores an empty string,
            // which LoadBoolean later reads as false.
            var value = commonOptions.Contains(key) ? commonOptions.Option(key).Value?.ToString() : null;

            SetValue(key, value ?? string.Empty);
        }

        private void LoadConfigurationValue(string key)
        {
            // Assigns the raw string; a preference that has no matching option, or an option that
            // has no stored value, leaves the option unchanged.
            if (ContainsKey(key) && SimpleIoC.Current.Resolve<ICommonOptions>().Contains(key))
            {
                SimpleIoC.Current.Resolve<ICommonOptions>().Option(key).Value = GetValue(key);
            }
        }

        private void LoadBoolean(string key)
        {
            if (ContainsKey(key) && SimpleIoC.Current.Resolve<ICommonOptions>().Contains(key))
            {
                // $"{true}" gives "True", so stored text such as " true " sets the option to true
                // and any other text sets it to false.
                SimpleIoC.Current.Resolve<ICommonOptions>().Option(key).Value =
                    (GetValue(key).Trim()
                     .Equals(
                         $"{true}",
                         StringComparison.OrdinalIgnoreCase));
            }
        }


        #endregion

        #region Private data members

        /// <summary>
        /// Holds every preference as a string, both the defaults and the values loaded from the
        /// file; Save writes its keys in the order the dictionary returns them.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _preferences;
        private readonly string _filePath;

        #endregion
    }
}
