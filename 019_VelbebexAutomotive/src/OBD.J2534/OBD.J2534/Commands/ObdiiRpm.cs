/*
 * Decodes the Mode 1 engine-speed reply. InterpretRawResponseData reads the two data bytes after
 * the two header bytes as one big-endian number, divides it by four, and stores the rpm value in
 * Result.
 */
using System.Buffers.Binary;

namespace Velbebex.Automotive.OBD.Commands;

public class ObdiiRpm : ObdiiBase<double>
{
    public const double MaxRpm = 20000d;

    public ObdiiRpm()
    {        
        Unit = new BrivaVik.Units.UnitBase("rpm");
    }

    public override ObdiiMode TestMode => ObdiiMode.ShowCurrentData;
    public override byte Pid => (byte)0x0C;
    public override uint TimeoutInMilliseconds => 125U;
    public override string Name => "Engine RPM";
    public override string Formula => "((A * 256) + B) / 4    RPM";

    public override void InterpretRawResponseData(ReadOnlySpan<byte> response)
    {
        // Replies shorter than four bytes leave Result unchanged.
        if (response.Length >= 4)
        {
            // Example: data bytes 0x1A 0xF8 give 6904, so Result becomes 1726 rpm.
            ushort raw = BinaryPrimitives.ReadUInt16BigEndian(response[2..]);
            Result = raw / 4d;
        }
    }

    public override bool Equals(object? obj) => obj is ObdiiRpm && Pid == (byte)ObdiiPid.Engine_Rpm;

    public override int GetHashCode() => 248 + Pid.GetHashCode();
}
