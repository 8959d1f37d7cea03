/*
 * Builds definition objects from nodes of a parsed vehicle type definition tree: a UDS DID with
 * its values in the response, an OBD-II protocol with its connection-confirmation requests and PID
 * redirections, and the Enabled flag of one such request. Child values are read by element name.
 * Every boolean flag here is true when its element is missing; otherwise it is true only when its
 * text parses as a boolean true. The file also names the J2534 protocol strings the definitions
 * use.
 */
using System.Linq;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Numerics;
using QuavoRix;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
{
    // The other half of DidDefinition: reading a <UdsDid> element.
    public partial class DidDefinition
    {
        public DidDefinition(NamedNode didNode)
        {
            // The node is stored first, so it is already set when the parse helpers below run.
            associatedNode = didNode;
            ChildNodes childNodes = didNode.ChildNodes;
            // A missing Name becomes an empty string rather than null.
            name = childNodes.GetNodeValue("Name") ?? string.Empty;
            string enabledText = childNodes.GetNodeValue("Enabled");
            // For example, no Enabled element gives true, "false" gives false, and text that does
            // not parse also gives false.
            enabled = enabledText is null || (enabledText.TryParseAsBoolean(out bool isEnabled) && isEnabled);
            whenToSendDidRequest = WhenToSendDidRequestFromString(childNodes.GetNodeValue("WhenToSendRequest"));
            ParseDidValue(childNodes.GetNodeValue("DidValue"));
            ParseHexOrDecimalForResponseLength(childNodes.GetNodeValue("ResponseLength"));
            ParseAddressingNode(didNode.GetNodeAtPath("PhysicalAddressing", false));
            // The list is wrapped read-only, so holders of the collection cannot add or remove
            // values.
            valuesInDidResponse = BuildValuesInResponseListFromNode().AsReadOnly();
        }
    }
}

namespace Velbebex.Automotive.VehicleTypeDefinitions.Obdii
{
    // The other half of ObdiiProtocol: reading an OBD-II <Protocol> element.
    public partial class ObdiiProtocol
    {
        public ObdiiProtocol(NamedNode protocolNode)
            : base(protocolNode)
        {
            string confirmText = protocolNode.ChildNodes.GetNodeValue("ConfirmVehicleConnectionByCheckingService01PidSupport");
            confirmVehicleConnectionByCheckingService01PidSupport =
                confirmText is null || (confirmText.TryParseAsBoolean(out bool confirm) && confirm);
            // Matching nodes that carry a plain value are skipped, so only elements with children
            // become requests. With no matching node the collection is empty.
            otherRequestsToConfirmVehicleConnection = protocolNode
                .GetNodesWithPath("CustomConnectionConfirmationPidRequest", false)
                .Where(static node => node is not NodeWithValue)
                .Select(static node => new CustomConnectionConfirmationPidRequest(node))
                .ToList()
                .AsReadOnly();
            // This is built the same way as the confirmation requests and is read-only once built.
            pidRedirections = protocolNode
                .GetNodesWithPath("PidRedirection", false)
                .Where(static node => node is not NodeWithValue)
                .Select(static node => new PidRedirection(node))
                .ToList()
                .AsReadOnly();
        }
    }

    // The other half of CustomConnectionConfirmationPidRequest: its Enabled value.
    public partial class CustomConnectionConfirmationPidRequest
    {
        public CustomConnectionConfirmationPidRequest(NamedNode requestNode)
            : base(requestNode)
        {
            string enabledText = requestNode.ChildNodes.GetNodeValue("Enabled");
            // This uses the same default as above: an absent Enabled element leaves the request
            // enabled.
            enabled = enabledText is null || (enabledText.TryParseAsBoolean(out bool isEnabled) && isEnabled);
        }
    }
}

namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>The J2534 protocol names of the vehicle type definitions (compared without blanks, in upper case).</summary>
    internal static class J2534ProtocolIdStrings
    {
        internal const string J1850VPW = "J1850VPW";
        internal const string J1850PWM = "J1850PWM";
        internal const string ISO9141 = "ISO9141";
        internal const string ISO14230 = "ISO14230";
        internal const string CAN = "CAN";
        internal const string ISO15765 = "ISO15765";
        internal const string SCI_A_ENGINE = "SCI_A_ENGINE";
        internal const string SCI_A_TRANS = "SCI_A_TRANS";
        internal const string SCI_B_ENGINE = "SCI_B_ENGINE";
        internal const string SCI_B_TRANS = "SCI_B_TRANS";
    }
}

namespace Velbebex.Automotive.DSP.Spectrum
{
    /// <summary>Scaling of the spectra.</summary>
    internal static class Configuration
    {
        /// <summary>The magnitude a sine of amplitude 1 leaves in a one-sided, 1/N-normalised spectrum.</summary>
        internal const float FullScaleUnit = 0.5f;
    }
}
