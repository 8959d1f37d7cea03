/*
 * Extension method that maps each of four CanIdSize values to a fixed display name held in static
 * fields, which the static constructor sets before first use. Any other value, including a
 * combination of flags, maps to an empty string.
 */
using System;
using Velbebex.Automotive.Configuration.Iso15765;

internal static class CanIdSizeNames
{
    public static readonly string ZeroSizeName;
    public static readonly string ElevenBitName;
    public static readonly string TwentyNineBitName;
    public static readonly string MixedSizeName;

    public static string GetIdSizeName(this CanIdSize size)
    {
        String text = size switch
        {
            CanIdSize.None => ZeroSizeName,
            CanIdSize.CanIdWith11Bits => ElevenBitName,
            CanIdSize.CanIdWith29Bits => TwentyNineBitName,
            CanIdSize.Mixed => MixedSizeName,
            _ => String.Empty,
        };
        return text;
    }

    static CanIdSizeNames()
    {
        ZeroSizeName = "BaseId";
        ElevenBitName = "ExtendedId";
        TwentyNineBitName = "LimitedExtendedFormat";
        MixedSizeName = "ExtendedFormat";
    }
}
