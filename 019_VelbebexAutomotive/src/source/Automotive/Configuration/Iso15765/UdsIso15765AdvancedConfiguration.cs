/*
 * Ties the shared ISO 15765 profile settings to a PassThruConnection and a UdsProtocol, both fixed
 * at construction and exposed read-only.
 */
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

namespace Velbebex.Automotive.Configuration.Iso15765;

public class UdsIso15765AdvancedConfiguration : Iso15765ConfigurationBase
{
    private readonly PassThruConnection passThruConnection;

    public PassThruConnection PassThruConnection
    {
        get
        {
            return passThruConnection;
        }
    }

    private readonly UdsProtocol udsProtocol;

    public UdsProtocol UdsProtocol
    {
        get
        {
            return udsProtocol;
        }
    }

    /// <summary>
    /// Callers must still set the required Name in an object initializer, since this constructor
    /// does not set it.
    /// </summary>
    public UdsIso15765AdvancedConfiguration(PassThruConnection passThruConnection, UdsProtocol udsProtocol)
    {
        this.passThruConnection = passThruConnection;
        this.udsProtocol = udsProtocol;
    }

    internal override string ProfileKey
    {
        get
        {
            return global::StringTable.Lookup(31013);
        }
    }

    /// <summary>
    /// Returns this instance rather than a copy, so any change made through the result is shared
    /// with the original.
    /// </summary>
    public UdsIso15765AdvancedConfiguration DeepClone()
    {
        return this;
    }
}
