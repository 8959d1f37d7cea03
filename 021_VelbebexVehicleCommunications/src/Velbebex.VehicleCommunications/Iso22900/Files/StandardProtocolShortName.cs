/*
 * Gives the protocol short-name enum a localized description, read from resources under the
 * member's name, plus a support check and a choice of IScanSequence implementation. The support
 * check and the implementation choice depend on the same four looked-up constants.
 */
using System.Globalization;
using Velbebex.VehicleCommunications.Iso22900.Can.ScanSequences;
using Velbebex.VehicleCommunications.Properties;

namespace Velbebex.VehicleCommunications.Iso22900.Files;

public static class StandardProtocolShortNameExtensions
{
    public static string ToLocalizedDescription(this StandardProtocolShortName name)
    {
        return Properties.Resources.GetResourceManager().GetString(name.ToString(), CultureInfo.CurrentCulture);
    }

    public static string ToLocalizedDescription(this StandardProtocolShortName name, CultureInfo culture)
    {
        return Properties.Resources.GetResourceManager().GetString(name.ToString(), culture);
    }

    /// <summary>
    /// Accepts exactly the four values that GetScanSequence maps to an implementation, so a true
    /// result means GetScanSequence will not throw. Both methods must be changed together.
    /// </summary>
    public static bool IsSupported(this StandardProtocolShortName shortName)
    {
        int value = (int)shortName;

        return value == ConstantLookup.ard(4)
            || value == ConstantLookup.ard(7)
            || value == ConstantLookup.ard(10)
            || value == ConstantLookup.ard(143);
    }

    /// <summary>
    /// The first two constants yield a CanScanSequence and the other two a ProtocolDeterminer. Each
    /// call returns a new instance.
    /// </summary>
    public static IScanSequence GetScanSequence(this StandardProtocolShortName shortName)
    {
        int value = (int)shortName;

        if (value == ConstantLookup.ard(4) || value == ConstantLookup.ard(7))
        {
            return new CanScanSequence();
        }

        if (value == ConstantLookup.ard(10) || value == ConstantLookup.ard(143))
        {
            return new ProtocolDeterminer();
        }

        // Any other value ends here, including an integer outside the enum's declared members. The
        // message is two encoded strings followed by the enum's text.
        throw new NotImplementedException(EncodedStrings.GetString(18934) + EncodedStrings.GetString(30261) + shortName);
    }
}
