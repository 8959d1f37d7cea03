/// <summary>
/// Unpacks a uint into three fields by shifting and masking with looked-up constants. DecodeVersion
/// returns them as major, minor and build. DecodeDate adds a base year and throws if the month or
/// day is out of range.
/// </summary>
internal static class PackedDateVersion
{
    internal static Version DecodeVersion(uint x)
    {
        uint major = x >> ConstantLookup.ard(64);
        int minor = (int)(x >> ConstantLookup.ard(19)) & ConstantLookup.ard(42);
        int build = (int)(x >> ConstantLookup.ard(6)) & ConstantLookup.ard(42);
        return new Version((int)major, minor, build);
    }

    internal static DateTime DecodeDate(uint x)
    {
        int year = ConstantLookup.ard(142) + (int)(x >> ConstantLookup.ard(64));
        int month = (int)(x >> ConstantLookup.ard(19)) & ConstantLookup.ard(42);
        int day = (int)(x >> ConstantLookup.ard(6)) & ConstantLookup.ard(42);
        return new DateTime(year, month, day);
    }
}
