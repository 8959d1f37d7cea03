using System;
using System.Collections.Generic;

// The plug-in's lookup tables, by id: au and StringLib give strings, ax gives ints (anb) and doubles (anf),
// NumberLib gives ints and doubles. Each id holds the value its call sites need.

/// <summary>Strings of the descriptor, the prompts (resource names read through AppResources) and trace texts.</summary>
internal static class au
{
    private static readonly Dictionary<int, string> strings = new()
    {
        [33999] = "0",                                      // format of a rounded angle
        [34002] = "mm",                                     // unit of an angle measured along the circumference
        [36365] = "5b8f1e3c-7a2d-4c69-9e41-2d0a6f3b8c17",   // plug-in id
        [36423] = "PropshaftBalancingChannels",             // feature: channel notation per scope size
        [36448] = "PropshaftBalancing",                     // plug-in name
        [36465] = "VXT-----,VXT-,VT",                       // default channel notation: A vibration, B second plane, C strobe
        [40988] = "Balance.Prompt.Caption",
        [41017] = "Balance.Prompt.Instructions1",
        [41019] = ")",
        [41022] = " (",
        [41052] = "Balance.Prompt.CalibrationErrorCaption",
        [41078] = "Balance.Prompt.Measuring",
        [41094] = "Balance.Prompt.WeightPositionHeader",
        [41136] = "Balance.Prompt.CalibrationErrorHeader",
        [41160] = "Balance.Prompt.NoWeightRequired",
        [41180] = "Balance.Prompt.WeightPosition2",
        [41225] = "Balance.Prompt.PromptFormat",
        [41257] = "Balance.Prompt.CaptionArrowFormat",
        [41304] = "",
        [41325] = "Balance.Prompt.SingleValueFormat",
        [41358] = "Balance.Prompt.Decreased",
        [41388] = "Balance.Prompt.KeepSpeed",
        [41406] = "Balance.Prompt.Increased",
        [41431] = "Balance.Prompt.Instructions2",
        [41442] = "Balance.Prompt.RotationHeader",
        [41468] = "Balance.Prompt.Waiting",
        [41490] = "Balance.Prompt.StartRun",
        [41508] = "Balance.Prompt.CalibrationStart2",
        [41533] = "Balance.Prompt.CalibrationStart1",
        [41556] = "Balance.Prompt.VgofaNote",
        [41585] = "Balance.Prompt.Placement4",
        [41624] = "Balance.Prompt.Placement1",
        [41643] = "Balance.Prompt.Placement3",
        [41657] = "Balance.Prompt.Placement2",
        [41696] = "OEM",                                    // feature: the OEM of this installation
        [41742] = "Balance.Prompt.CalibrationResult2",
        [41786] = "Balance.Prompt.WeightPosition1",
        [41801] = "Balance.Prompt.Check3",
        [41840] = "Balance.Prompt.CalibrationResult1",
        [41874] = "Balance.Prompt.Calibration2",
        [41891] = "Balance.Prompt.Check2",
        [41918] = "Balance.Prompt.Check1",
        [41930] = "Balance.Prompt.CalibrationStart3",
        [41964] = "Balance.Prompt.Calibration1",
        [42739] = "Balance.Prompt.DirectionFormat",
        [44135] = "Trial run ",
        [44232] = "Fixed angle imbalance ",
        [44435] = "Imbalance vector ",
        [44468] = "Three point calibration failed",
        [44528] = "Scale factor ",
        [44531] = " amplitude ",
        [44924] = "Imbalance change ",
        [45021] = " ",
    };

    public static string amv(int id) => strings[id];
}

/// <summary>Numbers of the analysers and weight placements: ints by <see cref="anb"/>, doubles by <see cref="anf"/>.</summary>
internal static class ax
{
    private static readonly Dictionary<int, int> ints = new()
    {
        [0] = 0,
        [1] = 1,            // true; MidpointRounding.AwayFromZero
        [18] = 4,           // StringComparison.Ordinal; fewest crossing intervals of a steady speed
        [58] = 1 << 18,     // samples of a no-phase capture (NoPhaseInitialisation.NumSamples)
    };

    private static readonly Dictionary<int, double> doubles = new()
    {
        [3] = 10.0,         // rounding step of an angle; lowest frequency searched, Hz
        [6] = 0.0,
        [9] = 200.0,        // highest frequency of a no-phase spectrum, Hz
        [15] = 1.0,
        [18] = 2.0,
        [19] = Math.PI,
        [20] = 0.1,         // JubileeWeightPlacement.MinimumWeightToSplit
        [21] = 0.0,         // amplitude of a capture that could not be analysed
        [27] = 100.0,       // percent ...
        [36] = 0.01,        // ... of the original imbalance
        [60] = 2.0 * Math.PI / 3.0, // angle between the three trial positions, radians
    };

    public static int anb(int id) => ints[id];

    public static double anf(int id) => doubles[id];
}

/// <summary>Property names and trace texts of the dual-plane analyser.</summary>
internal static class StringLib
{
    private static readonly Dictionary<int, string> strings = new()
    {
        [37894] = "DataReady",
        [37913] = " has collected data ",
        [37936] = "DualStrobeBalanceAnalyser.cs",
        [38003] = ", second plane ",
        [38073] = "WeightPlacementPoints2",
        [38114] = "CurrentPhasePoints2",
        [43016] = "Final imbalance, second plane ",
        [43049] = "Final imbalance ",
        [43169] = "DualStrobeBalanceAnalyser.cs",
        [43187] = "FinalCheckFinished",
        [43519] = ", magnitude ",
        [43674] = "Correction ",
        [43677] = " (2)",
        [43689] = "DualStrobeBalanceAnalyser.cs",
        [43707] = "TrialFinished",
        [43744] = " (1)",
        [43842] = "Correction, second plane ",
        [43931] = "DualStrobeBalanceAnalyser.cs",
        [44013] = "Trial2Finished",
        [44544] = "Verified imbalance ",
        [44642] = "Verified imbalance, second plane ",
        [44654] = "Imbalance change ",
        [44687] = "DualStrobeBalanceAnalyser.cs",
        [44769] = "VerificationFinished",
    };

    public static string Get(int id) => strings[id];
}

/// <summary>Numbers of the dual-plane analyser: trace line numbers and the phase tolerance of its averages.</summary>
internal static class NumberLib
{
    private static readonly Dictionary<int, double> doubles = new()
    {
        [35] = 6.0,         // phase tolerance of an average, turns (as the single-plane analyser uses)
    };

    public static int Int(int id) => id;

    public static double Double(int id) => doubles[id];
}
