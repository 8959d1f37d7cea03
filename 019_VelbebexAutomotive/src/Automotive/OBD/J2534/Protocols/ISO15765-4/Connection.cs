/*
 * Wraps an ISO 15765 connection made with a WWH-OBD session and advanced configuration, and
 * returns both in their specific types by casting the values the base class holds.
 */
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;

internal sealed class WwhAdvancedIso15765Connection : Iso15765ProtocolConnectionWithAssociatedConfiguration
{
    public WwhAdvancedIso15765Connection(
        WwhObdSession protocol,
        PassThruError lastError,
        WwhObdIso15765AdvancedConfiguration configuration)
        : base(protocol, lastError, configuration)
    {
    }

    /// <summary>
    /// The cast throws InvalidCastException if the stored configuration is of another type.
    /// </summary>
    public WwhObdIso15765AdvancedConfiguration GetConfiguration() =>
        (WwhObdIso15765AdvancedConfiguration)this.ConfigurationUsedToEstablishConnection;

    public WwhObdSession GetProtocol() => (WwhObdSession)this.Protocol;
}
