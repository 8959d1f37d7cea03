using System.Collections.Generic;

/// <summary>The strings the obfuscated call sites look up by number, each the value its call sites need.</summary>
internal static class StringTable
{
    private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
        // Settings (Settings.Designer.cs): one key per setting, read and written under the same name
        [2253] = "LastProtocol",
        [2290] = "LastProtocol",
        [2279] = "VoltageToGScale",
        [2204] = "VoltageToGScale",

        // Trace texts
        [4364] = "No message data, result: ",
        [5095] = "J1939 {0}",
        [17358] = "firstDidSupportDidToSend: ",

        // FiringOrder
        [4319] = "Unknown firing order file format; expected the header ",
        [4389] = "X8",
        [4983] = "Firing position ",
        [5046] = " names a negative cylinder.",
        [4877] = " names a cylinder beyond the cylinder count ",
        [4852] = "The firing order is missing a ",
        [4908] = ": cylinder ",
        [4906] = " (number ",
        [4898] = ") is never fired.",

        // ValueInDidResponse: the child elements of a <DidResponse> and their messages
        [6075] = "Name",
        [6048] = "StartByteOffset",
        [5968] = "0",
        [5970] = "Invalid StartByteOffset '",
        [5987] = "Invalid SizeInBytes '",
        [6013] = "'.",
        [6015] = "SizeInBytes",
        [5945] = "AdvancedFormula",
        [6576] = "Formula",
        [6584] = "Units",
        [6566] = "Type",
        [6421] = "en-US",
        [6414] = "AdvancedFormulaCulture",
        [6437] = "FormulaCulture",
        [6356] = "Unknown culture '",
        [6174] = "ByteOrder",
        [7062] = "BitPosition",
        [7102] = "NumberOfBits",
        [6936] = "IsSignedValue",
        [6913] = "ScalingFormula",
        [6973] = "ScalingFormulaCulture",

        // Resource base name (Resources.Designer.cs) and the keys of the strings read
        [13362] = "Velbebex.Automotive.Properties.Resources",
        [14477] = "PidLibraryFormula48",
        [14450] = "PidLibraryFormula79",
        [14394] = "PidLibraryFormula78",
        [15250] = "PidLibraryFormula14",
        [15175] = "PidLibraryFormula40",
        [15109] = "PidLibraryFormula27",
        [15071] = "PidLibraryFormula9",
        [14978] = "PidLibraryFormula65",
        [14966] = "PidLibraryFormula77",
        [14903] = "PidLibraryFormula80",
        [15855] = "PidLibraryFormula30",
        [15702] = "PidLibraryFormula26",
        [15616] = "PidLibraryFormula6",
        [8205] = "FiringOrderCylinder",
        [8927] = "FiringOrderHasNoCylinders",
        [8849] = "FiringOrderNotSet",
        [9716] = "VehicleCommunicationInterfaceSelector",
        [9348] = "DpduModuleSelector",
        [9400] = "UnknownError",
        [9794] = "FormulaResultNotFinite",
        [10747] = "ValueReadSuccessfully",
        [10664] = "ResponseIsEmpty",
        [11261] = "ProtocolSelector",
        [11238] = "VehicleSelector",
        [11710] = "ValueIsNotPhysical",
        [11526] = "GearDisplayUnit",

        // J2534 protocol names (ProtocolRegistry): the names J2534Protocol.Name gives and the protocols a VCI offers
        [17834] = "ISO14230",
        [17695] = "ISO15765",
        [17664] = "ISO9141",
        [17602] = "J1850PWM",
        [17611] = "J1850VPW",
        [17660] = "Unknown OBD-II protocol",
        [17484] = ": ",
        [17973] = "OP20_CAN_500",
        [17982] = "ISO15765",
        [17959] = "ISO9141",
        [17967] = "ISO14230",
        [18896] = "J1850PWM",
        [18781] = "ISO15765",
        [18764] = "ISO14230",
        [18694] = "ISO14230",
        [18806] = "J1850PWM",
        [18731] = "J1850PWM",
        [18786] = "ISO9141",
        [18687] = "ISO9141",
        [18795] = "ISO15765",
        [18711] = "Use WWH-OBD To Get PIDs",
        [18707] = "CAN",
        [18715] = "CAN_PS",
        [18808] = "OP20_CAN_500",
        [18666] = "ISO15765 (11 bit, 500 kBaud)",
        [23255] = "ISO9141 connection failed",
        [24022] = "ISO14230 connection failed",
        [23653] = "J1850PWM connection failed",

        // ISO 15765 configurations
        [30889] = "ISO15765",
        [31013] = "UDS",
        [30910] = "-",
        [31085] = "X",
        [30912] = "Custom",
        [30953] = "Vin",
        [30879] = "RoadSpeed",
        [30857] = "EngineSpeed",

        // ELM327 commands and answers
        [18703] = "The ELM327 did not report its protocol.",
        [18652] = "Connecting to the ELM327 failed",
        [18928] = "The ELM327 reports no protocol.",
        [18816] = "Unknown ELM327 protocol: ",
        [19857] = "",
        [18887] = "ATRV",
        [18905] = "ATE0",
        [19096] = "ATH0",
        [18893] = "ATDPN",
        [20264] = "ACT ALERT",
        [20266] = "!ACT ALERT",
        [20210] = "BUFFER FULL",
        [20202] = "BUS BUSY",
        [20188] = "BUS ERROR",
        [20166] = "CAN ERROR",
        [20198] = "DATA ERROR",
        [20150] = "<DATA ERROR",
        [20115] = "FB ERROR",
        [20100] = "LP ALERT",
        [20109] = "LV RESET",
        [20168] = "<RX ERROR",
        [20153] = "NO DATA",
        [20129] = "STOPPED",
        [20137] = "UNABLE TO CONNECT",
        [20059] = "?",

        // Custom PIDs (ObdiiCustom): the XML of a PID, written and read under the same names
        [18432] = "Pid",
        [19979] = "Pid",
        [18443] = "PidNumber",
        [29141] = "PidNumber",
        [19301] = "0x",
        [29150] = "0x",
        [29145] = "X2",
        [19340] = "Description",
        [29111] = "Description",
        [19425] = "Formula",
        [29115] = "Formula",
        [19348] = "Units",
        [29091] = "Units",
        [19372] = "IsVisible",
        [29007] = "IsVisible",
        [28970] = "items",
        [20351] = "Custom PID 0x",
        [19538] = "X2",
        [20343] = " could not be evaluated.",
        [19493] = "Formula: ",
        [19661] = "Response length: ",
        [19499] = "InterpretRawResponseData",
        [20406] = "ObdiiCustom.cs",
    };

    public static string Lookup(int id) => Strings.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException("StringTable " + id);
}

/// <summary>The numbers the obfuscated call sites look up by number, each the value its call sites need.</summary>
internal static class IntTable
{
    private static readonly Dictionary<int, int> Ints = new Dictionary<int, int>
    {
        // File-safe unit identifiers (UnitBaseFileSafeIdentifiers), in registration order
        [1] = 1,
        [8] = 2,
        [2] = 3,   // also the length of a WMI (VehicleDescription) and the failed-connection limit
        [14] = 4,  // also the failed PID-support responses before the check moves on (PidSupport)
        [9] = 5,   // also StringComparison.OrdinalIgnoreCase (WwhObdDataIdentifier)
        [15] = 6,  // also the shortest PID-support response (PidSupport)
        [5] = 7,
        [16] = 8,
        [17] = 9,  // also the longest custom PID unit text (ObdiiCustom)
        [13] = 10,
        [26] = 11,
        [31] = 12,
        [32] = 13,
        [33] = 14,
        [30] = 15,
        [6] = 16,
        [34] = 17,
        [35] = 18,

        // OBD-II PIDs (PidSupport, ObdiiCustom)
        [10] = 256,  // PID count
        [51] = 255,  // highest PID
        [54] = 32,   // PIDs per support range; also the separator ' ' of the PID list
        [81] = 0xE0, // last support-checking PID
        [82] = 0x100, // past the last range
        [91] = 64,   // longest custom PID description
        [125] = 150, // custom PID response timeout, ms
        [212] = 10,  // evaluation errors traced
        [243] = 390, // trace line

        [49] = '0',    // counter padding (SequenceGenerator)
        [25] = 0x46524F31, // firing order file header "FRO1"
        [191] = 10400, // ISO 9141 / J1850 baud rate
    };

    private static readonly Dictionary<int, double> Limits = new Dictionary<int, double>
    {
        [1] = 6.0, // lowest vehicle battery voltage for OBD-II requests
    };

    private static readonly Dictionary<int, double> Factors = new Dictionary<int, double>
    {
        [1] = 0.621371192, // km/h to mph
        [2] = 1.609344,    // mph to km/h
        [10] = 0d,         // custom PID value before a response is interpreted
    };

    public static int bai(int id) => Ints.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException("IntTable " + id);

    public static double bak(int id) => Limits.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException("IntTable " + id);

    public static double bal(int id) => Factors.TryGetValue(id, out var value) ? value : throw new KeyNotFoundException("IntTable " + id);
}
