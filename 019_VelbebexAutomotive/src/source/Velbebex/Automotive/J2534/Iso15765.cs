/*
 * Wraps a protocol connection built from a UdsIso15765 parent and its advanced configuration, and
 * gives both back through typed getters that cast the base-class properties.
 */
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;

sealed class UdsIso15765Connection : Iso15765ProtocolConnectionWithAssociatedConfiguration
{
    public UdsIso15765Connection(UdsIso15765 parent,
        PassThruError errorDetailsField,
        UdsIso15765AdvancedConfiguration configurationUsedToEstablishConnection) :
        base(parent, errorDetailsField, configurationUsedToEstablishConnection)
    {
    }

    public UdsIso15765AdvancedConfiguration GetAdvancedConfiguration()
    {
        // The direct cast throws InvalidCastException if the stored configuration is another type.
        return (UdsIso15765AdvancedConfiguration) ConfigurationUsedToEstablishConnection;
    }

    public UdsIso15765 GetUdsProtocol()
    {
        // The direct cast throws InvalidCastException if Protocol holds another type.
        return (UdsIso15765) Protocol;
    }
}
