namespace Velbebex.VehicleCommunications.Iso22900.Can;

/// <summary>
/// The different CAN ID address sizes.
/// </summary>
public enum CanAddressSize
{
    /// <summary>
    /// 11-bit CAN address.
    /// </summary>
    ElevenBit = 1,

    /// <summary>
    /// 29-bit CAN address.
    /// </summary>
    TwentyNineBit = 2,

    /// <summary>
    /// No member is 0, so default(CanAddressSize) matches none of these names.
    /// </summary>
    Bits11 = ElevenBit,
    Can11Bit = ElevenBit,
    Bits29 = TwentyNineBit,
    Can29Bit = TwentyNineBit
}
