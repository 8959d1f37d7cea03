/*
 * Maps integer ids to fixed texts through one dictionary, and GetString returns the text for an
 * id. The entries are grouped by protocol variant. Each group gives the variant's display name and
 * then the ComParam short names its setup uses. Many ids in a group map to the same constant, so
 * one short name can be reached under several ids. The scan texts are fragments that carry their
 * own leading punctuation and spacing.
 */
using System.Collections.Generic;

/// <summary>
/// The texts the protocol code looks up by id: ISO 22900 ComParam short names, protocol names,
/// scaling formulas, resource names and trace messages.
/// </summary>
internal static class EncodedStrings
{
    /// <summary>
    /// Each ComParam short name is spelled once here and reused by many ids below. The value must
    /// be the exact ISO 22900 short name, case included.
    /// </summary>
    private const string TesterPresentHandling = "CP_TesterPresentHandling";
    private const string CanBaudrateRecord = "CP_CanBaudrateRecord";
    private const string RequestAddrMode = "CP_RequestAddrMode";
    private const string CanFuncReqFormat = "CP_CanFuncReqFormat";
    private const string CanFuncReqId = "CP_CanFuncReqId";
    private const string TransmitIndEnable = "CP_TransmitIndEnable";
    private const string RepeatReqCountApp = "CP_RepeatReqCountApp";
    private const string CanFillerByteHandling = "CP_CanFillerByteHandling";
    private const string CanPhysReqFormat = "CP_CanPhysReqFormat";
    private const string CanPhysReqId = "CP_CanPhysReqId";
    private const string CanRespUSDTFormat = "CP_CanRespUSDTFormat";
    private const string CanRespUSDTId = "CP_CanRespUSDTId";
    /// <summary>
    /// Here a and b are two data bytes. For example, a = 0x1A and b = 0xF8 give (6656 + 248) / 4 =
    /// 1726. The table files this formula under engine speed scaling.
    /// </summary>
    private const string CanIdFormula = "((256 * a) + b) / 4";

    /// <summary>
    /// The entries use the indexer rather than Add. A repeated key therefore silently replaces the
    /// earlier text instead of throwing, so a new entry needs a key that is not yet used.
    /// </summary>
    private static readonly Dictionary<int, string> Strings = new()
    {
        // ISO_OBD_on_ISO_15765_4, 11-bit (CanStandardProtocol)
        [31403] = "ISO_OBD_on_ISO_15765_4 (11 bit)",
        [30988] = TesterPresentHandling, [31029] = CanBaudrateRecord, [31107] = RequestAddrMode,
        [31139] = CanFuncReqFormat, [26228] = CanFuncReqId, [26261] = TransmitIndEnable,
        [26299] = CanPhysReqFormat, [26351] = CanPhysReqId, [26395] = CanRespUSDTFormat, [26445] = CanRespUSDTId,
        [31475] = CanPhysReqFormat, [31515] = CanPhysReqId, [31555] = CanRespUSDTFormat, [30744] = CanRespUSDTId,

        // ISO_OBD_on_ISO_15765_4, 29-bit (CanExtendedProtocol)
        [26482] = "ISO_OBD_on_ISO_15765_4 (29 bit)",
        [25809] = TesterPresentHandling, [25861] = CanBaudrateRecord, [25888] = RequestAddrMode,
        [25967] = CanFuncReqFormat, [25303] = CanFuncReqId, [25319] = TransmitIndEnable,
        [25353] = CanPhysReqFormat, [25398] = CanPhysReqId, [25435] = CanRespUSDTFormat, [25492] = CanRespUSDTId,
        [26526] = CanPhysReqFormat, [26574] = CanPhysReqId, [26602] = CanRespUSDTFormat, [25686] = CanRespUSDTId,

        // ISO_14229_3_on_ISO_15765_2 (WWH-OBD), 11-bit (ExtendedCanProtocol)
        [31497] = "ISO_14229_3_on_ISO_15765_2 (11 bit)",
        [31009] = TesterPresentHandling, [31042] = CanBaudrateRecord, [31213] = RequestAddrMode,
        [26142] = CanFuncReqFormat, [26169] = CanFuncReqId, [26207] = TransmitIndEnable,
        [26244] = RepeatReqCountApp, [26274] = CanFillerByteHandling,
        [26327] = CanPhysReqFormat, [26367] = CanPhysReqId, [26416] = CanRespUSDTFormat, [26462] = CanRespUSDTId,
        [31576] = CanPhysReqFormat, [31697] = CanPhysReqId, [30790] = CanRespUSDTFormat, [30803] = CanRespUSDTId,

        // ISO_14229_3_on_ISO_15765_2 (WWH-OBD), 29-bit (StandardCanProtocol)
        [26508] = "ISO_14229_3_on_ISO_15765_2 (29 bit)",
        [25907] = TesterPresentHandling, [25931] = CanBaudrateRecord, [26060] = RequestAddrMode,
        [25106] = CanFuncReqFormat, [25179] = CanFuncReqId, [25340] = TransmitIndEnable,
        [25381] = RepeatReqCountApp, [25410] = CanFillerByteHandling,
        [25456] = CanPhysReqFormat, [25509] = CanPhysReqId, [25525] = CanRespUSDTFormat, [25538] = CanRespUSDTId,
        [26538] = CanPhysReqFormat, [26590] = CanPhysReqId, [25607] = CanRespUSDTFormat, [25844] = CanRespUSDTId,

        // engine speed scaling formulas
        [31290] = CanIdFormula,
        [25555] = CanIdFormula,

        // protocol scan (ProtocolDeterminer)
        [32052] = "Determining the protocol...",
        [31713] = ".  Connecting...",
        [31167] = ".  No responses for ",
        [30951] = ".  Found ",
        [30907] = " protocol(s).",
        [25927] = CanRespUSDTId,
        [25628] = ".  Response id: ",
        [25874] = ".",
        [30867] = RequestAddrMode,
        [30894] = TransmitIndEnable,
        [18934] = "No scan sequence is implemented",
        [30261] = " for protocol ",

        // vehicle PDU definitions
        [29439] = "VehiclePduDefinitions.zip",
        [29457] = "VehiclePduDefinitions.xml",
        [29900] = "The embedded vehicle PDU definitions were not found.",
    };

    /// <summary>
    /// An id missing from the table throws KeyNotFoundException rather than returning null or an
    /// empty string.
    /// </summary>
    internal static string GetString(int id) => Strings[id];
}
