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
    /// grant no licence); the user's data go to a folder of the test run's own.
    /// </summary>
    internal static class Host
    {
        static Host()
        {
            // A fresh folder per process, so no two runs share or keep user data; set first,
            // before anything below can read it.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "CylinderBalance.Tests." + Guid.NewGuid().ToString("N")));
            var features = new FeaturesLookup(typeof(HellCatMain).Assembly.GetManifestResourceStream("VelbebexFeatures.xml"), null);
            // Replaces the lookup's private lazy singleton, so every later lookup returns the
            // features read above instead of reading the entry assembly.
            typeof(FeaturesLookup).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new Lazy<FeaturesLookup>(() => features));
            Bootstrap.RegisterTypes();
        }

        /// <summary>
        /// Empty on purpose: calling it runs the static constructor once per process.
        /// </summary>
        public static void Ensure()
        {
        }
    }
}
