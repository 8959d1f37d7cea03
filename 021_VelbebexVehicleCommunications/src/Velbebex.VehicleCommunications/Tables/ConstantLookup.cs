using System.Collections.Generic;

/// <summary>
/// The numbers the protocol code looks up by id: bit shifts, OBD/UDS service and identifier bytes,
/// support bit masks, CAN identifiers (ISO 15765-4) and ISO 22900 protocol short name values.
/// </summary>
internal static class ConstantLookup
{
    private static readonly Dictionary<int, int> Values = new()
    {
        [4] = 3,                 // ISO_14229_3_on_ISO_15765_2; UDS response data offset (62 F4 00 ..)
        [5] = 5,                 // extra-info header length: 1 byte + 4-byte CAN identifier
        [6] = 8,                 // shift for the build/day byte; physical request id = response id - 8
        [7] = 3,                 // UDS ReadDataByIdentifier request length
        [8] = 7,                 // CP_Can*Format: normal fixed addressing, 29-bit, segmented
        [10] = 11,               // ISO_15031_5_on_ISO_15765_4
        [16] = 0x7F,             // negative response service id
        [19] = 16,               // shift for the minor/month byte
        [24] = 0x0D,             // OBD PID vehicle speed
        [27] = 0x09,             // OBD service 09 (vehicle information)
        [29] = 17,               // VIN length
        [38] = 0x40,             // positive response = request service + 0x40
        [42] = 0xFF,             // byte mask
        [51] = 0xF8,             // WWH-OBD DID high byte of service 09 information (F8xx)
        [64] = 24,               // shift for the major/year byte
        [110] = -1,              // no unique response identifier / receive until stopped
        [119] = 0x22,            // UDS ReadDataByIdentifier
        [142] = 2000,            // base year of packed dates
        [143] = 0x0C,            // OBD PID engine speed; ISO_OBD_on_ISO_15765_4
        [160] = 0x41,            // positive response to service 01
        [161] = 0x49,            // positive response to service 09
        [162] = 500,             // scan response timeout (ms)
        [167] = 0xF4,            // WWH-OBD DID high byte of service 01 PIDs (F4xx)
        [177] = 0x62,            // positive response to ReadDataByIdentifier
        [194] = 0x00100000,      // support bit of PID 0C in the 01-20 mask
        [195] = 0x00080000,      // support bit of PID 0D in the 01-20 mask
        [196] = 0x40000000,      // support bit of info type 02 (VIN) in the 01-20 mask
        [197] = 500000,          // first CAN baud rate to try
        [198] = 250000,          // second CAN baud rate to try
        [199] = 0x7DF,           // 11-bit functional request id
        [200] = 0x7E0,           // 11-bit physical request id (ECU #1)
        [201] = 0x7E8,           // 11-bit response id (ECU #1)
        [202] = 0x18DB33F1,      // 29-bit functional request id
        [203] = 0x18DA10F1,      // 29-bit physical request id (ECU #1)
        [204] = 0x18DAF110,      // 29-bit response id (ECU #1)
        [205] = 0xF40C,          // WWH-OBD DID engine speed
        [206] = 0xF40D,          // WWH-OBD DID vehicle speed
        [207] = 0xF802,          // WWH-OBD DID VIN
    };

    internal static int GetValue(int id) => Values[id];

    internal static int ard(int id) => GetValue(id);
}
