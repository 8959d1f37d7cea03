/*
 * Adds members to the Resources class that read strings and bitmaps from its ResourceManager, each
 * under a key equal to the member's own name, in resourceCulture. Every property access runs a new
 * lookup and keeps nothing, so a culture change is seen by the next read. Text properties go
 * through Text, bitmaps through Picture. The nested constants give probe names as compile-time
 * strings rather than resource entries.
 */
namespace PropshaftBalancing.Properties {

    // The strings and pictures the plug-in reads that Resources.Designer.cs does not list; each reads the
    // entry of Resources.resx under its own name.
    internal sealed partial class Resources {

        /// <summary>
        /// ResourceManager.GetString returns null for a key it can't find, and a null
        /// resourceCulture makes it use the current UI culture. A misspelled entry therefore shows
        /// up as null text rather than an exception.
        /// </summary>
        private static string Text(string name) => ResourceManager.GetString(name, resourceCulture);

        /// <summary>
        /// The cast throws InvalidCastException if the entry exists but isn't a Bitmap; a missing
        /// entry gives null, which the cast passes through.
        /// </summary>
        private static System.Drawing.Bitmap Picture(string name) => (System.Drawing.Bitmap)ResourceManager.GetObject(name, resourceCulture);

        /// <summary>
        /// nameof ties each key to its property name, so renaming a property changes which entry it
        /// reads; the resx entry must be renamed with it.
        /// </summary>
        internal static string PlugInTitle => Text(nameof(PlugInTitle));
        internal static string PlugInMenuBalancing => Text(nameof(PlugInMenuBalancing));
        internal static string DynamicBalancingMenu => Text(nameof(DynamicBalancingMenu));
        internal static string TrainStart => Text(nameof(TrainStart));
        internal static string CalibrateStart => Text(nameof(CalibrateStart));
        internal static string FftViewTitle => Text(nameof(FftViewTitle));
        internal static string DEGREESMARKED_TITLE => Text(nameof(DEGREESMARKED_TITLE));
        internal static string PERFORMED_TITLE => Text(nameof(PERFORMED_TITLE));
        internal static string BalancingStep_StartStep_Clear_results => Text(nameof(BalancingStep_StartStep_Clear_results));
        /// <summary>
        /// Differs from the previous member only by the trailing underscore, so it reads a separate
        /// entry.
        /// </summary>
        internal static string BalancingStep_StartStep_Clear_results_ => Text(nameof(BalancingStep_StartStep_Clear_results_));

        /// <summary>
        /// Captions of the vector boxes, each its own entry.
        /// </summary>
        internal static string RealtimeVectorBoxCaption => Text(nameof(RealtimeVectorBoxCaption));
        internal static string OriginalImbalanceBoxCaption => Text(nameof(OriginalImbalanceBoxCaption));
        internal static string IdealCalibrateWeightBoxCaption => Text(nameof(IdealCalibrateWeightBoxCaption));
        internal static string FinalImbalanceBoxCaption => Text(nameof(FinalImbalanceBoxCaption));
        internal static string FreeRunVectorBoxCaption => Text(nameof(FreeRunVectorBoxCaption));

        internal static string Strobe => Text(nameof(Strobe));
        internal static string StrobeBalancing => Text(nameof(StrobeBalancing));
        internal static string StrobeBalancingPleaseAttachTheTrialWeight => Text(nameof(StrobeBalancingPleaseAttachTheTrialWeight));
        internal static string StrobeBalancingStage2Option1 => Text(nameof(StrobeBalancingStage2Option1));
        internal static string StrobeBalancingStage2Option2 => Text(nameof(StrobeBalancingStage2Option2));
        internal static string AddWeightAsShown => Text(nameof(AddWeightAsShown));
        internal static string PleaseReMountTheTrialWeightAndReCaliBrate => Text(nameof(PleaseReMountTheTrialWeightAndReCaliBrate));

        /// <summary>
        /// Names of the balancing steps and of the averaged results, plus the balance outcome and
        /// unsupported texts.
        /// </summary>
        internal static string InitialRunStep => Text(nameof(InitialRunStep));
        internal static string TrialWeightStep => Text(nameof(TrialWeightStep));
        internal static string FinalCheckStep => Text(nameof(FinalCheckStep));
        internal static string VerificationStep => Text(nameof(VerificationStep));
        internal static string AverageDualStrobeResults => Text(nameof(AverageDualStrobeResults));
        internal static string AverageMagScalingResults => Text(nameof(AverageMagScalingResults));
        internal static string BalanceAchieved => Text(nameof(BalanceAchieved));
        internal static string BalanceNotAchieved => Text(nameof(BalanceNotAchieved));
        internal static string UnsupportedText => Text(nameof(UnsupportedText));
        internal static string UnsupportedCaption => Text(nameof(UnsupportedCaption));

        /// <summary>
        /// Nut placement texts; names ending in Format are read the same way as the other strings.
        /// </summary>
        internal static string PhaseBalanceSummaryBoth => Text(nameof(PhaseBalanceSummaryBoth));
        internal static string NutPositionFormat => Text(nameof(NutPositionFormat));
        internal static string NutPositionsFormat => Text(nameof(NutPositionsFormat));
        internal static string NutAddWeightFormat => Text(nameof(NutAddWeightFormat));
        internal static string NutFitWeightFormat => Text(nameof(NutFitWeightFormat));
        internal static string NutSplitWeightsFormat => Text(nameof(NutSplitWeightsFormat));
        internal static string NutTrialWeightFormat => Text(nameof(NutTrialWeightFormat));
        internal static string NutRemoveTrialWeightFormat => Text(nameof(NutRemoveTrialWeightFormat));

        /// <summary>
        /// Lowercase names are kept as they stand because the key must match the entry name.
        /// ResourceManager matches case-sensitively unless IgnoreCase is set.
        /// </summary>
        internal static string microgram => Text(nameof(microgram));
        internal static string Degrees_Marker => Text(nameof(Degrees_Marker));
        internal static string NoWeightPlacement => Text(nameof(NoWeightPlacement));
        internal static string Only0Or1WeightPlacement => Text(nameof(Only0Or1WeightPlacement));
        internal static string FreeWeightPlacement_TrialWeightVectorTextFormat => Text(nameof(FreeWeightPlacement_TrialWeightVectorTextFormat));
        internal static string FreeWeightPlacement_WeightAngleVectorTextFormat => Text(nameof(FreeWeightPlacement_WeightAngleVectorTextFormat));
        internal static string FreeWeightPlacement_WeightAngleTextFormat => Text(nameof(FreeWeightPlacement_WeightAngleTextFormat));
        internal static string FreeWeightPlacement_TrialWeightTextFormat => Text(nameof(FreeWeightPlacement_TrialWeightTextFormat));
        internal static string FreeWeightPlacement_RemoveTrialWeightTextFormat => Text(nameof(FreeWeightPlacement_RemoveTrialWeightTextFormat));

        /// <summary>
        /// Jubilee clip texts, looked up like the rest.
        /// </summary>
        internal static string JubileeSingleTrialWeightFormat => Text(nameof(JubileeSingleTrialWeightFormat));
        internal static string JubileeDualTrialWeightFormat => Text(nameof(JubileeDualTrialWeightFormat));
        internal static string JubileeSetupText => Text(nameof(JubileeSetupText));
        internal static string JubileeSetupDegreesFormat => Text(nameof(JubileeSetupDegreesFormat));
        internal static string JubileeSetupOtherUnitFormat => Text(nameof(JubileeSetupOtherUnitFormat));

        /// <summary>
        /// Setup texts for mounting and for the optical sensor check, including the captions the
        /// wizard stages show.
        /// </summary>
        internal static string MountTheAccelerometerOutsideCoil => Text(nameof(MountTheAccelerometerOutsideCoil));
        internal static string MountTheAccelerometerOutsideJubileeTape => Text(nameof(MountTheAccelerometerOutsideJubileeTape));
        internal static string Opto_signal_is_within_satisfactory_range => Text(nameof(Opto_signal_is_within_satisfactory_range));
        internal static string Opto_signal_is_unsatisfactory => Text(nameof(Opto_signal_is_unsatisfactory));
        internal static string WeightDescriptionStep_Text_14001 => Text(nameof(WeightDescriptionStep_Text_14001));
        internal static string step1 => Text(nameof(step1));
        internal static string MountOptoText => Text(nameof(MountOptoText));
        internal static string NumberOfBoltsCaption => Text(nameof(NumberOfBoltsCaption));
        internal static string ShaftDiameterCaption => Text(nameof(ShaftDiameterCaption));

        /// <summary>
        /// Each access calls GetObject again, so two reads need not give the same Bitmap instance.
        /// </summary>
        internal static System.Drawing.Bitmap Weight => Picture(nameof(Weight));
        internal static System.Drawing.Bitmap Optocoupler => Picture(nameof(Optocoupler));
        internal static System.Drawing.Bitmap FreeWeightImage => Picture(nameof(FreeWeightImage));
        internal static System.Drawing.Bitmap jubileemount => Picture(nameof(jubileemount));
        internal static System.Drawing.Bitmap magnetic_attachment => Picture(nameof(magnetic_attachment));
        internal static System.Drawing.Bitmap velbebex_inductive_054 => Picture(nameof(velbebex_inductive_054));
        /// <summary>
        /// Differs from the text entry of the same meaning only in letter case; with case-sensitive
        /// matching the two stay distinct keys.
        /// </summary>
        internal static System.Drawing.Bitmap opto_signal_is_within_satisfactory_range => Picture(nameof(opto_signal_is_within_satisfactory_range));
        internal static System.Drawing.Bitmap opto_signal_is_unsatisfactory => Picture(nameof(opto_signal_is_unsatisfactory));

        /// <summary>Names of the scope's built-in probes (as PS4000 channels name them).</summary>
        internal static class Lanneza {
            /// <summary>
            /// Constants rather than resource lookups, so their values are compiled into each use
            /// and no culture changes them.
            /// </summary>
            internal static class Strings {
                internal const string PROBE_A = "OpticalSensor";
                internal const string PROBE_B = "VibrationSensor";
                /// <summary>
                /// PROBE_D holds the same text as PROBE_A.
                /// </summary>
                internal const string PROBE_D = "OpticalSensor";
            }
        }
    }
}
