using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BrivaVik.Units;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using TorleLia.BrivaVik.Core.Units;
using Velbebex;
using Xunit;

namespace MelnoZa.Common.Tests
{
    // Job H16: the options form edits a shared option; Preferences saves it and reads it back.
    public class OptionsTests
    {
        /// <summary>The shared options as the host hands them in (the host's CommonOptions under the same keys; the "PageType" every report reads).</summary>
        internal sealed class SharedOptions : ICommonOptions
        {
            /// <summary>
            /// One Option object per key. The form, Preferences and the test all change these same
            /// objects, through the IoC registration below.
            /// </summary>
            private readonly Dictionary<string, Option> options = new Dictionary<string, Option>();

            public SharedOptions()
            {
                // The model option is built from this very make option, so the same instance is
                // stored under CarMake.
                var make = new CarMakeOption(null);
                options[OptionConstants.MeasuredValues.MeasurementSystem] = new EnumOption<MeasurementSystems>("Units", MeasurementSystems.Metric);
                options[OptionConstants.MeasuredValues.RoadSpeedUnit] = new UnitOption("Road speed", RoadSpeedUnits.Mph);
                options[OptionConstants.MeasuredValues.TemperatureUnit] = new UnitOption("Temperature", StaticUnits.Temperature);
                options[OptionConstants.MeasuredValues.PressureUnit] = new UnitOption("Pressure", StaticUnits.Pressure);
                options[OptionConstants.MetaData.CarMake] = make;
                options[OptionConstants.MetaData.CarModel] = new CarModelOption(make);
                options["PageType"] = new StringOption("PageType", string.Empty);
            }

            public bool Valid { get; set; }
            public int Count => options.Count;
            public IEnumerable<string> Keys => options.Keys;
            public MeasurementSystems MeasurementSystemValue => (MeasurementSystems)options[OptionConstants.MeasuredValues.MeasurementSystem].Value;
            public Option Option(string key) => options[key];
            public T GetOptionValueOrDefaultValue<T>(string key, T defaultValue) => TryGetOptionValue(key, out T value) ? value : defaultValue;
            public object GetOptionValueOrDefaultValue(string key, object defaultValue) => GetOptionValueOrDefaultValue<object>(key, defaultValue);
            /// <summary>
            /// Does nothing; the test sets and resets every value itself.
            /// </summary>
            public void ResetAllOptionsToDefaultValues() { }
            /// <summary>
            /// A value of another type gives null and false, just as a missing key does.
            /// </summary>
            public bool TryGetOption<T>(string key, out T option) where T : Option { option = options.TryGetValue(key, out var o) ? o as T : null; return option != null; }
            public bool TryGetOption(string key, out Option option) => options.TryGetValue(key, out option);
            /// <summary>
            /// Returns false when the key is missing or its value is not a T, and then leaves value
            /// at default.
            /// </summary>
            public bool TryGetOptionValue<T>(string key, out T value) { value = options.TryGetValue(key, out var o) && o.Value is T t ? t : default; return options.ContainsKey(key) && options[key].Value is T; }
            public bool TryGetOptionValue(string key, out object value) => TryGetOptionValue<object>(key, out value);
            public bool Contains(string optionName) => options.ContainsKey(optionName);
        }

        [Fact]
        public void OptionEditedInTheFormIsSavedAndReadBack()
        {
            // A fresh directory per run becomes the data home; the saved Preferences.xml is later
            // found under it. The finally block removes it.
            string data = Path.Combine(Path.GetTempPath(), "MelnoZa.Common.Tests." + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            var shared = new SharedOptions();
            // Registered as the singleton, so the form and Preferences resolve this very instance.
            SimpleIoC.RegisterSingleton<ICommonOptions>((type, args) => shared);
            Option units = shared.Option(OptionConstants.MeasuredValues.MeasurementSystem);
            Option roadSpeed = shared.Option(OptionConstants.MeasuredValues.RoadSpeedUnit);
            try
            {
                using (var form = new OptionsForm("Options", new[] { units, roadSpeed }))
                {
                    form.Show();
                    Application.DoEvents();
                    // Single: of the two options only the units option shows a combo box. The road
                    // speed is set on the option directly below.
                    var combo = AllControls(form).OfType<ComboBox>().Single();
                    // The combo lists the enum names, so the item is found by its name text.
                    combo.SelectedIndex = combo.Items.IndexOf(nameof(MeasurementSystems.Imperial));
                    roadSpeed.Value = RoadSpeedUnits.Kph;
                    AllControls(form).OfType<Button>().Single(b => b.Text == Properties.Resources.Caption_Ok).PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                // Only the OK click commits the combo's choice to the option.
                Assert.Equal(MeasurementSystems.Imperial, units.Value);

                Preferences.Instance.Save();
                // Both values are changed after saving, so the asserts below pass only if
                // reloading restores them from the file.
                units.Value = MeasurementSystems.Metric;
                roadSpeed.Value = RoadSpeedUnits.Mph;

                string file = Directory.GetFiles(data, "Preferences.xml", SearchOption.AllDirectories).Single();
                var create = typeof(Preferences).GetMethod("Create", BindingFlags.NonPublic | BindingFlags.Static);
                // Create is private and static; it builds Preferences from this file instead of
                // the shared Instance.
                var reread = (Preferences)create.Invoke(null, new object[] { file });
                reread.LoadCommonOptions();

                Assert.Equal(MeasurementSystems.Imperial, units.Value);
                // The reloaded unit need not be the same object, so its Base is compared with the
                // Kph instance.
                Assert.Same(RoadSpeedUnits.Kph, ((Unit)roadSpeed.Value).Base);
            }
            finally
            {
                // The variable is cleared even when an assert fails, so later tests do not write
                // into the removed directory.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                if (Directory.Exists(data))
                    Directory.Delete(data, true);
            }
        }

        private static IEnumerable<Control> AllControls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
    }
}
