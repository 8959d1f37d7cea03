/*
 * Pairs each DisplayMode value with a name for showing in the UI. The name comes from a shared
 * localization converter, falling back to the enum member name when the converter returns null.
 * Instances come only from the two static factories, since the constructor is private. Enabled
 * starts false and is the only mutable state.
 */
using NoiseVibrationHarshness.Vibrations;
using System;
using System.Collections.Generic;

namespace NoiseVibrationHarshness.Settings
{
    public class UiDisplayMode
    {
        private readonly string displayName;
        private bool enabled;
        private readonly DisplayMode displayMode;
        /// <summary>
        /// Created once for the type and shared by both factories, so every name lookup goes
        /// through the same converter instance.
        /// </summary>
        private static readonly NvhEnumLocalizationConverter enumLocalizationConverter = new NvhEnumLocalizationConverter(typeof(DisplayMode));

        private UiDisplayMode(string displayName, DisplayMode attributeValue)
        {
            this.displayName = displayName;
            this.displayMode = attributeValue;
        }

        public string NameForDisplayInUi
        {
            get { return displayName; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public DisplayMode DisplayMode
        {
            get { return displayMode; }
        }

        /// <summary>
        /// Builds a new instance per call, so two calls for the same mode give objects with
        /// independent Enabled flags.
        /// </summary>
        public static UiDisplayMode GetUiDisplayMode(DisplayMode displayMode)
        {
            string displayName = (string)enumLocalizationConverter.ConvertTo(displayMode, typeof(string));
            if (displayName == null)
            {
                displayName = displayMode.ToString();
            }

            return new UiDisplayMode(displayName, displayMode);
        }

        public static IEnumerable<UiDisplayMode> GetDisplayModes()
        {
            // Enumeration is deferred, so each foreach re-runs this loop and creates new objects.
            // Enabled set on items from one enumeration is therefore not seen in the next.
            DisplayMode[] displayModes = Enum.GetValues<DisplayMode>();
            for (int i = 0; i < displayModes.Length; i++)
            {
                DisplayMode displayMode = displayModes[i];
                string displayName = (string)enumLocalizationConverter.ConvertTo(displayMode, typeof(string));
                if (displayName == null)
                {
                    displayName = displayMode.ToString();
                }

                yield return new UiDisplayMode(displayName, displayMode);
            }
        }
    }
}
