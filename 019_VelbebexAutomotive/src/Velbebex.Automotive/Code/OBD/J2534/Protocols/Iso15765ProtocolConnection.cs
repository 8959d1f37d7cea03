using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.Configuration.Iso15765;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    /// <summary>
    /// Defines an entity that stores a <see cref="GeneralIso15765" /> instance, a <see cref="PassThruError" />,
    /// and the <see cref="Iso15765AdvancedConfiguration" /> object that was used to establish the J2534 Protocol/Channel instance.
    /// </summary>
    public class Iso15765ProtocolConnection : Iso15765ProtocolConnectionWithAssociatedConfiguration
    {
        /// <summary>
        /// Defines an entity that stores a <see cref="GeneralIso15765" /> instance, a <see cref="PassThruError" />,
        /// and the <see cref="Iso15765AdvancedConfiguration" /> object that was used to establish the J2534 Protocol/Channel instance.
        /// </summary>
        /// <param name="protocol">The Protocol instance.</param>
        /// <param name="error">An Error instance.</param>
        /// <param name="configurationUsedToEstablishConnection">
        /// The configuration used to establish the connection represented by these objects.
        /// </param>
        public Iso15765ProtocolConnection(GeneralIso15765 protocol, PassThruError error,
            Iso15765AdvancedConfiguration configurationUsedToEstablishConnection)
            : base(protocol, error, configurationUsedToEstablishConnection)
        { }
        /// <summary>
        /// The configuration that was used to establish the protocol specified by <see cref="GeneralIso15765Protocol" />.
        /// </summary>
        public Iso15765AdvancedConfiguration Iso15765AdvancedConfigurationUsedToEstablishConnection => (Iso15765AdvancedConfiguration)ConfigurationUsedToEstablishConnection;


        /// <summary>
        /// The cast throws InvalidCastException if Protocol is not a GeneralIso15765; the
        /// constructor of this class only accepts that type.
        /// </summary>
        public GeneralIso15765 GeneralIso15765Protocol => (GeneralIso15765)Protocol;
    }
    /// <summary>
    /// Provides an entity for storing a Protocol (which contains the channel and protocol ID) and
    /// an <see cref="Iso15765ConfigurationBase" />.
    /// </summary>
    public class Iso15765ProtocolConnectionWithAssociatedConfiguration : J2534VciProtocolConnection
    {
        /// <summary>
        /// Initiates the instance.
        /// </summary>
        /// <param name="protocol">The <see cref="J2534Protocol" /> instance.</param>
        /// <param name="error">The J2534 Error code for the Channel/Protocol instance.</param>
        /// <param name="configurationUsedToEstablishConnection">The ISO15765 configuration the media was initiated with.</param>
        public Iso15765ProtocolConnectionWithAssociatedConfiguration(J2534Protocol protocol, PassThruError error,
            Iso15765ConfigurationBase configurationUsedToEstablishConnection)
            : base(protocol, error)
        {
            // Set once here; the property has no setter, so it stays the configuration the media
            // was started with for the lifetime of the instance.
            ConfigurationUsedToEstablishConnection = configurationUsedToEstablishConnection;
        }

        /// <summary>
        /// The <see cref="Iso15765ConfigurationBase" />.
        /// </summary>
        public Iso15765ConfigurationBase ConfigurationUsedToEstablishConnection { get; }
    }
}
