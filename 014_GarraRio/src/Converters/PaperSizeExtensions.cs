/*
 * Converts between the paper kinds of System.Drawing.Printing and the media size names of
 * System.Printing using two lookup tables that are built once, when the type is first used. The
 * static constructor fills the kind-to-name table by hand and then derives the name-to-kind table
 * by inverting it. The inverse table is then patched so that the shared fallback name points back
 * to the fallback kind. The conversion methods only read these tables, and any value missing from
 * a table is mapped to the fallback entry chosen by ValueTable.GetInt(1) rather than throwing.
 */
namespace Converters;

/// <summary>
/// Every member is static and works on enum values, so the class can be used from any dialog or
/// converter without an instance. All lookups go through the two dictionaries below, which are
/// never modified after the static constructor finishes.
/// </summary>
internal static class PaperSizeExtensions
{
    /// <summary>
    /// Builds a System.Printing media size from a Drawing paper size by converting only its Kind,
    /// so any custom width and height on the PaperSize are dropped. The PageMediaSize is created
    /// through the name-only constructor, so it carries the mapped name and no explicit dimensions.
    /// Because this is an extension method, calling it on a null paperSize reaches paperSize.Kind
    /// and throws NullReferenceException instead of falling back. A kind with no table entry still
    /// produces a result, built from the fallback name.
    /// </summary>
    public static System.Printing.PageMediaSize ToPageMediaSize(this System.Drawing.Printing.PaperSize paperSize)
    {
        return new System.Printing.PageMediaSize(ToPageMediaSizeName(paperSize.Kind));
    }

    /// <summary>
    /// Looks the kind up in the forward table and returns the mapped name, so the cost is a single
    /// hash lookup. A kind that is absent, including any enum value added later or any integer cast
    /// to PaperKind, does not throw. Instead it yields the media name cast from
    /// ValueTable.GetInt(1), which is also the value stored for several explicitly listed kinds.
    /// For example, the kinds from GetInt(117), GetInt(122) and GetInt(52) all map to that same
    /// name. The caller therefore cannot tell an unknown kind apart from one that is mapped to the
    /// fallback on purpose.
    /// </summary>
    public static System.Printing.PageMediaSizeName ToPageMediaSizeName(this System.Drawing.Printing.PaperKind paperKind)
    {
        // TryGetValue is used so that a missing key takes the fallback branch. The indexer would
        // throw KeyNotFoundException for that key.
        if (!PaperKindToMediaSizeName.TryGetValue(paperKind, out System.Printing.PageMediaSizeName mediaSizeName))
        {
            return (System.Printing.PageMediaSizeName)ValueTable.GetInt(1);
        }
        return mediaSizeName;
    }

    /// <summary>
    /// This is the reverse of ToPageMediaSizeName and reads the inverted table, so it only knows
    /// names that appear as a value in the forward table. Any other name falls back to the kind
    /// cast from ValueTable.GetInt(1). A round trip is not guaranteed to give back the starting
    /// kind. For example, kinds GetInt(4) and GetInt(3) both map to name GetInt(48), so converting
    /// that name back yields only one of them. The same holds for kinds GetInt(5), GetInt(13) and
    /// GetInt(100), which all share name GetInt(91).
    /// </summary>
    public static System.Drawing.Printing.PaperKind ToPaperKind(this System.Printing.PageMediaSizeName mediaSizeName)
    {
        // The lookup misses for any name that no kind in the forward table produces. Such a name
        // then takes the fallback branch below, which returns the kind cast from
        // ValueTable.GetInt(1).
        if (!MediaSizeNameToPaperKind.TryGetValue(mediaSizeName, out System.Drawing.Printing.PaperKind paperKind))
        {
            return (System.Drawing.Printing.PaperKind)ValueTable.GetInt(1);
        }
        return paperKind;
    }

    /// <summary>
    /// Runs once before the first use of any member and fills both tables, the forward one first
    /// because the inverse is derived from it. The forward initializer calls Dictionary.Add for
    /// each pair, so every key must resolve to a distinct PaperKind value. A duplicate throws, and
    /// an exception here surfaces as TypeInitializationException on every later use of the class.
    /// Values, by contrast, may repeat freely, and many pairs deliberately share the fallback name
    /// or another common name.
    /// </summary>
    static PaperSizeExtensions()
    {
        // This is created empty and filled only by the loop and the override below. It must be
        // assigned before the loop runs, or the indexer writes would hit a null field.
        MediaSizeNameToPaperKind = new System.Collections.Generic.Dictionary<System.Printing.PageMediaSizeName, System.Drawing.Printing.PaperKind>();
        // Forward table from Drawing paper kind to System.Printing media name. Many kinds map to
        // the fallback name from GetInt(1), and some non-fallback names are shared as well. For
        // example, GetInt(72) and GetInt(113) both map to GetInt(95), and GetInt(154) and
        // GetInt(155) both map to GetInt(146). When adding an entry, use a key not already
        // present, because the initializer throws on a repeated key. Also note that a new shared
        // value changes which kind the reverse lookup returns for that name.
        PaperKindToMediaSizeName = new System.Collections.Generic.Dictionary<System.Drawing.Printing.PaperKind, System.Printing.PageMediaSizeName>()
        {
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(1), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(4), (System.Printing.PageMediaSizeName)ValueTable.GetInt(48) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(3), (System.Printing.PageMediaSizeName)ValueTable.GetInt(48) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(5), (System.Printing.PageMediaSizeName)ValueTable.GetInt(91) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(13), (System.Printing.PageMediaSizeName)ValueTable.GetInt(91) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(28), (System.Printing.PageMediaSizeName)ValueTable.GetInt(92) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(20), (System.Printing.PageMediaSizeName)ValueTable.GetInt(93) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(19), (System.Printing.PageMediaSizeName)ValueTable.GetInt(94) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(6), (System.Printing.PageMediaSizeName)ValueTable.GetInt(28) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(8), (System.Printing.PageMediaSizeName)ValueTable.GetInt(6) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(15), (System.Printing.PageMediaSizeName)ValueTable.GetInt(6) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(18), (System.Printing.PageMediaSizeName)ValueTable.GetInt(18) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(72), (System.Printing.PageMediaSizeName)ValueTable.GetInt(95) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(21), (System.Printing.PageMediaSizeName)ValueTable.GetInt(96) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(73), (System.Printing.PageMediaSizeName)ValueTable.GetInt(97) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(36), (System.Printing.PageMediaSizeName)ValueTable.GetInt(98) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(22), (System.Printing.PageMediaSizeName)ValueTable.GetInt(99) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(100), (System.Printing.PageMediaSizeName)ValueTable.GetInt(91) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(25), (System.Printing.PageMediaSizeName)ValueTable.GetInt(101) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(9), (System.Printing.PageMediaSizeName)ValueTable.GetInt(102) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(51), (System.Printing.PageMediaSizeName)ValueTable.GetInt(103) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(104), (System.Printing.PageMediaSizeName)ValueTable.GetInt(105) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(50), (System.Printing.PageMediaSizeName)ValueTable.GetInt(106) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(71), (System.Printing.PageMediaSizeName)ValueTable.GetInt(107) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(95), (System.Printing.PageMediaSizeName)ValueTable.GetInt(23) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(32), (System.Printing.PageMediaSizeName)ValueTable.GetInt(84) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(108), (System.Printing.PageMediaSizeName)ValueTable.GetInt(109) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(96), (System.Printing.PageMediaSizeName)ValueTable.GetInt(110) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(7), (System.Printing.PageMediaSizeName)ValueTable.GetInt(12) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(111), (System.Printing.PageMediaSizeName)ValueTable.GetInt(112) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(37), (System.Printing.PageMediaSizeName)ValueTable.GetInt(31) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(11), (System.Printing.PageMediaSizeName)ValueTable.GetInt(113) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(16), (System.Printing.PageMediaSizeName)ValueTable.GetInt(114) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(115), (System.Printing.PageMediaSizeName)ValueTable.GetInt(32) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(116), (System.Printing.PageMediaSizeName)ValueTable.GetInt(108) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(117), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(112), (System.Printing.PageMediaSizeName)ValueTable.GetInt(118) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(119), (System.Printing.PageMediaSizeName)ValueTable.GetInt(120) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(31), (System.Printing.PageMediaSizeName)ValueTable.GetInt(121) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(122), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(12), (System.Printing.PageMediaSizeName)ValueTable.GetInt(123) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(124), (System.Printing.PageMediaSizeName)ValueTable.GetInt(125) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(113), (System.Printing.PageMediaSizeName)ValueTable.GetInt(95) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(114), (System.Printing.PageMediaSizeName)ValueTable.GetInt(126) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(52), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(127), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(128), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(110), (System.Printing.PageMediaSizeName)ValueTable.GetInt(129) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(75), (System.Printing.PageMediaSizeName)ValueTable.GetInt(130) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(83), (System.Printing.PageMediaSizeName)ValueTable.GetInt(131) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(46), (System.Printing.PageMediaSizeName)ValueTable.GetInt(132) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(133), (System.Printing.PageMediaSizeName)ValueTable.GetInt(15) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(49), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(17), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(134), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(135), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(26), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(136), (System.Printing.PageMediaSizeName)ValueTable.GetInt(137) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(138), (System.Printing.PageMediaSizeName)ValueTable.GetInt(89) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(139), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(29), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(140), (System.Printing.PageMediaSizeName)ValueTable.GetInt(19) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(47), (System.Printing.PageMediaSizeName)ValueTable.GetInt(21) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(141), (System.Printing.PageMediaSizeName)ValueTable.GetInt(96) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(142), (System.Printing.PageMediaSizeName)ValueTable.GetInt(13) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(143), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(144), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(126), (System.Printing.PageMediaSizeName)ValueTable.GetInt(145) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(146), (System.Printing.PageMediaSizeName)ValueTable.GetInt(73) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(147), (System.Printing.PageMediaSizeName)ValueTable.GetInt(147) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(148), (System.Printing.PageMediaSizeName)ValueTable.GetInt(149) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(149), (System.Printing.PageMediaSizeName)ValueTable.GetInt(141) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(150), (System.Printing.PageMediaSizeName)ValueTable.GetInt(143) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(53), (System.Printing.PageMediaSizeName)ValueTable.GetInt(65) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(151), (System.Printing.PageMediaSizeName)ValueTable.GetInt(20) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(99), (System.Printing.PageMediaSizeName)ValueTable.GetInt(8) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(152), (System.Printing.PageMediaSizeName)ValueTable.GetInt(72) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(153), (System.Printing.PageMediaSizeName)ValueTable.GetInt(135) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(44), (System.Printing.PageMediaSizeName)ValueTable.GetInt(136) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(154), (System.Printing.PageMediaSizeName)ValueTable.GetInt(146) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(155), (System.Printing.PageMediaSizeName)ValueTable.GetInt(146) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(156), (System.Printing.PageMediaSizeName)ValueTable.GetInt(36) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(157), (System.Printing.PageMediaSizeName)ValueTable.GetInt(148) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(23), (System.Printing.PageMediaSizeName)ValueTable.GetInt(150) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(84), (System.Printing.PageMediaSizeName)ValueTable.GetInt(142) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(109), (System.Printing.PageMediaSizeName)ValueTable.GetInt(144) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(94), (System.Printing.PageMediaSizeName)ValueTable.GetInt(138) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(125), (System.Printing.PageMediaSizeName)ValueTable.GetInt(139) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(123), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(92), (System.Printing.PageMediaSizeName)ValueTable.GetInt(53) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(131), (System.Printing.PageMediaSizeName)ValueTable.GetInt(158) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(48), (System.Printing.PageMediaSizeName)ValueTable.GetInt(159) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(65), (System.Printing.PageMediaSizeName)ValueTable.GetInt(160) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(130), (System.Printing.PageMediaSizeName)ValueTable.GetInt(161) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(137), (System.Printing.PageMediaSizeName)ValueTable.GetInt(162) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(120), (System.Printing.PageMediaSizeName)ValueTable.GetInt(163) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(101), (System.Printing.PageMediaSizeName)ValueTable.GetInt(40) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(103), (System.Printing.PageMediaSizeName)ValueTable.GetInt(38) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(70), (System.Printing.PageMediaSizeName)ValueTable.GetInt(164) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(102), (System.Printing.PageMediaSizeName)ValueTable.GetInt(165) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(105), (System.Printing.PageMediaSizeName)ValueTable.GetInt(76) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(106), (System.Printing.PageMediaSizeName)ValueTable.GetInt(77) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(107), (System.Printing.PageMediaSizeName)ValueTable.GetInt(57) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(121), (System.Printing.PageMediaSizeName)ValueTable.GetInt(166) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(98), (System.Printing.PageMediaSizeName)ValueTable.GetInt(167) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(93), (System.Printing.PageMediaSizeName)ValueTable.GetInt(168) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(169), (System.Printing.PageMediaSizeName)ValueTable.GetInt(1) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(170), (System.Printing.PageMediaSizeName)ValueTable.GetInt(64) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(91), (System.Printing.PageMediaSizeName)ValueTable.GetInt(171) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(132), (System.Printing.PageMediaSizeName)ValueTable.GetInt(172) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(89), (System.Printing.PageMediaSizeName)ValueTable.GetInt(173) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(90), (System.Printing.PageMediaSizeName)ValueTable.GetInt(174) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(97), (System.Printing.PageMediaSizeName)ValueTable.GetInt(175) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(129), (System.Printing.PageMediaSizeName)ValueTable.GetInt(66) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(118), (System.Printing.PageMediaSizeName)ValueTable.GetInt(176) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(162), (System.Printing.PageMediaSizeName)ValueTable.GetInt(177) },
            { (System.Drawing.Printing.PaperKind)ValueTable.GetInt(64), (System.Printing.PageMediaSizeName)ValueTable.GetInt(10) },
        };
        // Inverts the forward table one pair at a time. Writing through the indexer instead of Add
        // means a name that several kinds share does not throw. The pair enumerated last
        // overwrites the earlier ones, so for a shared name the reverse table keeps a single kind.
        // That kind depends on the dictionary's enumeration order, not on any rule stated here.
        foreach (System.Collections.Generic.KeyValuePair<System.Drawing.Printing.PaperKind, System.Printing.PageMediaSizeName> pair in PaperKindToMediaSizeName)
        {
            MediaSizeNameToPaperKind[pair.Value] = pair.Key;
        }
        // After inversion, the fallback name would point at whichever of the many kinds mapped to
        // it was enumerated last, such as GetInt(169) or GetInt(143). This override pins it to the
        // fallback kind, so ToPaperKind on the fallback name agrees with what ToPaperKind returns
        // for an unknown name. It must come after the loop, or the loop would overwrite it.
        MediaSizeNameToPaperKind[(System.Printing.PageMediaSizeName)ValueTable.GetInt(1)] = (System.Drawing.Printing.PaperKind)ValueTable.GetInt(1);
    }

    /// <summary>
    /// Source of truth for both directions, keyed by Drawing paper kind and filled only in the
    /// static constructor.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<System.Drawing.Printing.PaperKind, System.Printing.PageMediaSizeName> PaperKindToMediaSizeName;

    /// <summary>
    /// Derived inverse of the forward table, holding one kind per media name. It must be rebuilt
    /// from the forward table, not edited separately, to keep the two directions consistent.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<System.Printing.PageMediaSizeName, System.Drawing.Printing.PaperKind> MediaSizeNameToPaperKind;
}
