/*
 * Looks up a localized description for a pin-type short name for the current culture or a given
 * one. The enum member's name is used as the resource key.
 */
using System.Globalization;
using Velbebex.VehicleCommunications.Properties;

namespace Velbebex.VehicleCommunications.Iso22900.Files;

public static class StandardProtocolPinTypeShortNameExtensions
{
    public static string ToLocalizedDescription(this StandardProtocolPinTypeShortName name)
    {
        return Properties.Resources.GetResourceManager().GetString(name.ToString(), CultureInfo.CurrentCulture);
    }

    public static string ToLocalizedDescription(this StandardProtocolPinTypeShortName name, CultureInfo culture)
    {
        return Properties.Resources.GetResourceManager().GetString(name.ToString(), culture);
    }
}
