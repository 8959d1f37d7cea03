/*
 * Element names are kept as string constants in nested static classes, grouped by the parent
 * element they appear under. Each value is the literal element name, case included. XML is
 * case-sensitive, so a changed value names a different element.
 */
namespace Velbebex.Automotive.VehicleTypeDefinitions.PassThru
{
    /// <summary>Element names of the vehicle type definition XML read by the pass-thru connection classes.</summary>
    internal static class Xml
    {
        internal static class OblongTypeDefinition
        {
            internal static class PassThruConnectionTags
            {
                internal const string IdSize = "IdSize";
                internal const string ProtocolId = "ProtocolId";
                internal const string BaudRate = "BaudRate";
            }

            internal static class FunctionalRequestTags
            {
                internal const string Address = "Address";
                /// <summary>
                /// The same element name appears under the accepted messages filter; each group
                /// keeps its own constant for its own parent element.
                /// </summary>
                internal const string CanIdSize = "CanIdSize";
            }

            internal static class AcceptedMessagesFilterTags
            {
                internal const string AcceptedResponseAddress = "AcceptedResponseAddress";
                internal const string FlowControlAddress = "FlowControlAddress";
                internal const string CanIdSize = "CanIdSize";
            }

            internal static class ProtocolTags
            {
                /// <summary>
                /// These two are written all upper case, unlike the other constants, and must keep
                /// that casing to match.
                /// </summary>
                internal const string Uds = "UDS";
                internal const string Obdii = "OBDII";
            }
        }

        internal static class VehicleTypeDefinition
        {
            internal static class PassThruProtocolTags
            {
                internal const string Name = "Name";
            }
        }
    }

    /// <summary>Paths, below a pass-thru connection element, of its parts.</summary>
    internal static class PassThruDefinitionXml
    {
        internal const string FunctionalRequestAddress = "FunctionalRequestAddress";
        internal const string Protocol = "Protocol";
        internal const string AcceptedMessages = "AcceptedMessages";
    }
}
