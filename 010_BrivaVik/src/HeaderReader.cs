/*
 * Reads a fixed header of five unsigned 32-bit words from a BinaryReader and exposes them through
 * typed properties. The constructor consumes the words in declaration order, and the sequential,
 * 4-byte packed layout keeps the struct's fields in that same order. The version word carries
 * three packed values. Mode, Protocol and Device each pull one out with modulo and division. The
 * short Get methods are aliases for the matching properties.
 */
using System.IO;
using System.Runtime.InteropServices;
using BrivaVik.Signals;

[StructLayout(LayoutKind.Sequential, Pack = 4)]
struct Mat4Header
{
    uint version;
    uint size;
    uint checksumSize;
    uint encoding;
    uint noOfArrays;

    public MachineFormat Mode
    {
        // Both remainders keep the same low part of version, so their difference is a multiple of
        // the smaller divisor. Dividing by that divisor leaves only the band of version between
        // the two divisors.
        get { return (MachineFormat)(int)((this.version % (uint)Constants.um(22) - this.version % (uint)Constants.um(92)) / (uint)Constants.um(92)); }
    }

    public SampleType Protocol
    {
        get { return (SampleType)(int)((this.version % (uint)Constants.um(76) - this.version % (uint)Constants.um(29)) / (uint)Constants.um(29)); }
    }

    public Device Device
    {
        // Device takes the lowest band, the part below the divisor that Protocol uses as its lower
        // bound.
        get { return (Device)(int)(this.version % (uint)Constants.um(29)); }
    }

    public uint Size
    {
        get { return size; }
        set { size = value; }
    }

    public uint ChecksumSize
    {
        get { return checksumSize; }
        set { checksumSize = value; }
    }

    public bool Encoding
    {
        // Only a stored value of exactly 1 reads as true; 0 and every other value read as false.
        get { return this.encoding == 1 ? true : false; }
        set { this.encoding = (uint)(value ? 1 : 0); }
    }

    public int NoOfArrays
    {
        // In the default unchecked context, a stored count above int.MaxValue turns into a
        // negative number here.
        get { return (int)noOfArrays; }
        set { noOfArrays = (uint)value; }
    }

    public MachineFormat GetM() => Mode;
    public SampleType GetP() => Protocol;
    public uint GetRows() => size;
    public int GetNamelen() => NoOfArrays;

    public Mat4Header(BinaryReader r)
    {
        // The read order must match the header's byte order. A stream with fewer than 20 bytes
        // left makes ReadUInt32 throw EndOfStreamException.
        this.version = r.ReadUInt32();
        this.size = r.ReadUInt32();
        this.checksumSize = r.ReadUInt32();
        this.encoding = r.ReadUInt32();
        this.noOfArrays = r.ReadUInt32();
    }
}
