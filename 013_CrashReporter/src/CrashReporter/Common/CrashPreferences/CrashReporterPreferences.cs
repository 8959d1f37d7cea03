/*
 * Wraps one boolean crash-reporter setting, the restartApp key in the CrashReporter group of the
 * shared user preferences file, which is read on construction with a default of true. The setter
 * writes each change through to that file, and SavePreferences calls UserPreferences.Save to
 * persist it.
 */
using System;
using Velbebex.Common.Preferences;

namespace CrashReporter.Common.CrashPreferences
{
    public class CrashReporterPreferences
    {
        private bool mRestartApp;

        public CrashReporterPreferences()
        {
            Load();
        }

        public bool RestartApp
        {
            get
            {
                return mRestartApp;
            }

            set
            {
                // Skipping an unchanged value avoids rewriting the same key.
                if (mRestartApp == value)
                    return;

                mRestartApp = value;
                // Only the key is set here; writing it out is left to SavePreferences.
                UserPreferences.PreferencesFile.SetValue("restartApp", GROUP, value);
            }
        }

        public event Action<bool>? RestartApplicationChanged;

        public void SavePreferences()
        {
            UserPreferences.Save();
        }

        public string GetFilePath()
        {
            return UserPreferences.PreferencesPath;
        }

        private void Load()
        {
            mRestartApp = UserPreferences.PreferencesFile.GetBool("restartApp", GROUP, true);
            Action<bool>? restartApplicationChanged = RestartApplicationChanged;
            if (restartApplicationChanged == null)
            {
                return;
            }

            restartApplicationChanged.Invoke(mRestartApp);
        }

        private static string GROUP = "CrashReporter";
    }
}
