namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Received.PreferredVehicleSpeed;

/// <summary>
/// Picks the vehicle speed from the received J1939 messages, preferring the message types in the order given.
/// </summary>
public sealed class J1939VehicleSpeedExtractor
{
    private readonly List<string>? preferredMessageTypes;
    private int bestRankSeen = int.MaxValue;

    /// <param name="preferredMessageTypes">Acronyms of the speed messages to use, most preferred first; <c>null</c> uses any speed message.</param>
    public J1939VehicleSpeedExtractor(IEnumerable<string>? preferredMessageTypes)
    {
        this.preferredMessageTypes = preferredMessageTypes?.ToList();
    }

    /// <summary>
    /// Gets the vehicle speed of a message, unless it is no speed message, not a preferred type, or a more preferred type has been seen.
    /// </summary>
    public float? GetVehicleSpeedFromPreferredMessageType(ReceivedJ1939Message message, bool requestedInMph)
    {
        if (message is not IPreferredSpeedMessage speedMessage)
        {
            return null;
        }

        if (preferredMessageTypes is not null)
        {
            var rank = preferredMessageTypes.FindIndex(x => string.Equals(x, message.Acronym, StringComparison.OrdinalIgnoreCase));
            if (rank < 0 || rank > bestRankSeen)
            {
                return null;
            }

            bestRankSeen = rank;
        }

        return requestedInMph ? speedMessage.PreferredVehicleSpeedInMph : speedMessage.PreferredVehicleSpeedInKph;
    }
}
