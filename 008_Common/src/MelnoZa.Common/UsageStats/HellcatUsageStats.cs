/*
 * Provides one shared usage statistics manager built on UsageStatsManager, with static helpers
 * that record page views and events under fixed categories. Each read of Configuration builds a
 * new MeasurementConfiguration from the static UsageStatsAddress and CurrentConverter, so these
 * should be set before statistics are sent. That configuration also carries the assembly version
 * and a feature name. The enabled switch is stored in the shared Preferences object through a
 * nested adapter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelnoZa.Common.Security;
using Velbebex.Common;
using Velbebex.Common.Platform;
using Velbebex.Common.Preferences;
using Velbebex.Devices;
using Velbebex.GarraRio.UsageStatistics;
using Velbebex.UsageStats;
using Velbebex.UsageStats.Protocols.Measurement;
using Preferences = MelnoZa.Common.Preferences;

namespace MelnoZa.Common
{
    public class HellcatUsageStats : UsageStatsManager
    {
        #region Instance

        /// <summary>
        /// With the private constructor, Lazy keeps a single instance, created on the first read of
        /// Instance; the default Lazy mode makes that creation thread-safe.
        /// </summary>
        private static readonly Lazy<HellcatUsageStats> LazyInstance = new Lazy<HellcatUsageStats>(() => new HellcatUsageStats());

        private HellcatUsageStats()
        {
        }

        public static HellcatUsageStats Instance
        {
            get { return LazyInstance.Value; }
        }

        #endregion

        #region Preferences

        /// <summary>
        /// Created once, on first use, and wraps the shared Preferences instance.
        /// </summary>
        private static readonly Lazy<IStatsPreferences> PrefsInstance = new Lazy<IStatsPreferences>(() => new LoggingStatsPreferences(MelnoZa.Common.Preferences.Instance));

        public override IStatsPreferences Preferences
        {
            get { return PrefsInstance.Value; }
        }

        #endregion

        #region Environment

        protected override IEnvironment Environment
        {
            // A new WinformsEnvironment is returned on every read rather than cached.
            get { return new WinformsEnvironment(); }
        }

        #endregion

        #region MeasurementConfiguration

        private static string _usageStatsAddress;
        /// <summary>
        /// Defaults to a delegate that returns null, so until one is assigned the model field reads
        /// "Unknown".
        /// </summary>
        private static Func<IConverter> _currentConverter = () => null;

        public static Func<IConverter> CurrentConverter
        {
            get { return _currentConverter; }
            set { _currentConverter = value; }
        }

        public static string UsageStatsAddress
        {
            get { return _usageStatsAddress; }
            set { _usageStatsAddress = value; }
        }

        protected override MeasurementConfiguration Configuration
        {
            get
            {
                var converter = CurrentConverter();

                // Key 4 holds the host operating system name and key 6 the converter's full model
                // number, or "Unknown" when CurrentConverter yields null.
                var customFields = new Dictionary<int, string>
                                       {
                                           {4, HostOS.HostOperatingSystem.ToString()},
                                           {6, converter == null ? "Unknown" : converter.Information.FullModelNumber}
                                       };

                var product = typeof (HellcatUsageStats).Assembly.GetName()?.Version?.ToString();
                // The HellCat resource string is used first; FeaturesLookup is consulted only when
                // that lookup returns null.
                var feature = AppResources.GetString("HellCat", false, true) ?? FeaturesLookup.GetInstance().GetFeature("HellCat");

                // Every "feature:" occurrence is removed from the feature, so "feature:X" becomes
                // "X".
                return new MeasurementConfiguration(UsageStatsAddress, feature.Replace("feature:", string.Empty), product, ApplicationPaths.LocalUserData, null, customFields);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each helper goes through Instance, so the first call to any of them creates the manager.
        /// </summary>
        public static void TrackPluginLoad(string plugIn)
        {
            Instance.TrackPage(plugIn);
        }

        public static void TrackNvhModeUsed(string nvhMode)
        {
            Instance.TrackEvent(nvhMode, "Views", null);
        }

        public static void TrackTachUsed(string tach)
        {
            Instance.TrackEvent(tach, "Tachometer", null);
        }

        public static void TrackViewUsed(string view)
        {
            Instance.TrackEvent(view, "Data Views", null);
        }

        public static void TrackDeviceChanged()
        {
            // The configuration is reset before the "Change Device" event is tracked.
            Instance.ResetConfiguration();
            Instance.TrackEvent("Device", "Change Device", null);
        }

        #endregion

        #region Nested type: LoggingStatsPreferences

        /// <summary>
        /// Maps Enabled onto SendDataToVelbebex, so reads and writes go straight to the wrapped
        /// Preferences object.
        /// </summary>
        private class LoggingStatsPreferences : IStatsPreferences
        {
            private readonly Preferences _prefs;

            public LoggingStatsPreferences(Preferences prefs)
            {
                _prefs = prefs;
            }

            #region IStatsPreferences Members

            public bool Enabled
            {
                get { return _prefs.SendDataToVelbebex; }
                set { _prefs.SendDataToVelbebex = value; }
            }

            #endregion
        }

        #endregion
    }
}
