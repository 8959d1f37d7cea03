/*
 * Describes the vibration analyser plug-in to its host. It supplies a display name from resources,
 * a fixed GUID identity, a filename fragment chosen by a feature flag, and the custom settings
 * file to include in crash reports. It also provides factories that create the plug-in or a new
 * descriptor.
 */
using System.Collections.Generic;
using MelnoZa.Common;
using Velbebex.Common;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using QuavoRix;
using MelnoZa.Common.Security;
using Velbebex.Devices;

namespace NoiseVibrationHarshness
{
    using System;

    public class VibrationAnalyserDescriptor : HellCatPlugInDescriptor
    {
        private readonly Guid guid = new Guid(@"08A6B5CC-8E75-4161-8EE8-0FB6F1472BE9");

        public override string Name =>
            Properties.Resources.VibrationAnalyserDescriptor_DefaultTitle;

        /// <summary>
        /// A feature value of exactly 1 gives an empty fragment; any other value gives ".Silent".
        /// The lookup's fallback is OemType.Invalid.
        /// </summary>
        public override string FilenameFragment =>
            (int)FeaturesLookup.GetInstance().GetFeatureEnum(@"NvhAutoSide",
                OemType.Invalid) == 1
            ? string.Empty
            : @".Silent";
        
        public override IEnumerable<string> CrashReportFiles
        {
            get
            {
                var path = UserPath.CustomSettingsFilename;

                yield return path;
            }
        }

        public Guid Id => guid;

        protected override string DefaultTitle
        {
            get
            {
                return Properties.Resources.VibrationAnalyserDescriptor_DefaultTitle;
            }
        }

        public override IHellCatPlugIn CreatePlugIn(Property<IConverter> virtualScopeProperty)
        {
            return new VibrationAnalyser(this, StartupParameters, virtualScopeProperty);
        }

        public override IHellCatPlugInDescriptor Copy()
        {
            // Copy returns a new descriptor and carries over no state; the Id still matches
            // because the GUID is fixed.
            return new VibrationAnalyserDescriptor();
        }
    }
}
