/*
 * Builds a CAN link manager for a vehicle described in the loaded PDU definitions file, or returns
 * null when the vehicle cannot be matched to a module resource or fails its online probe.
 * GetCustomVehicleLinkManager resolves the vehicle and its resource, then opens one connected
 * ComLogicalLink per distinct link ID named by the vehicle's data definitions. It builds parameter
 * identifiers keyed by acceptance ID and wraps the file's expected responses in a private
 * protocol. It then probes acceptance ID 1: on success the links go to a CanLinkManager, otherwise
 * they are disposed.
 */
using Velbebex.Common;
using Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;
using Velbebex.VehicleCommunications.Iso22900.Can.Protocols;
using Velbebex.VehicleCommunications.Iso22900.Files;
using System.Diagnostics.CodeAnalysis;
using ModuleDescriptionFile = Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;
using VehiclePduDefinitionsFile = Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;

namespace Velbebex.VehicleCommunications.Iso22900.Can.ScanSequences;

public static class CustomVehicle
{
    public static CanLinkManager? GetCustomVehicleLinkManager(Module pduModule, Guid vehicleId)
    {
        // The definitions must already be loaded into VehiclePduDefinitionsManager.Current before
        // this call, otherwise it throws instead of returning null.
        VehiclePduDefinitionsFile.VehiclePduDefinitions pduDefinitions = VehiclePduDefinitionsFile.VehiclePduDefinitionsManager.Current.PduDefinitions ?? throw new InvalidOperationException("PDU definitions file has not been loaded.");

        VehiclePduDefinitionsFile.Vehicle vehicle = pduDefinitions.FindVehicle(vehicleId) ?? throw new ArgumentException("Vehicle ID not found in PDU definitions file.", nameof(vehicleId));

        Tracer.WriteInfo("Found PDU definitions for vehicle");

        // The resource is matched in two hops: the vehicle's Resource is looked up by Id in the
        // file's resources, then that resource's Name is matched against a module resource
        // ShortName below.
        string? resourceName = pduDefinitions.Resources?.FirstOrDefault(x => x.Id == vehicle.Resource)?.Name;

        if (resourceName is null)
        {
            Tracer.WriteWarning($"No resource definition found for resource {vehicle.Resource}, skipping vehicle");
            return null;
        }

        ModuleDescriptionFile.Resource? moduleResource = pduModule.ModuleResources.FirstOrDefault(x => x.ShortName == resourceName);

        if (moduleResource is null)
        {
            Tracer.WriteWarning($"No module resource found for resource {resourceName}, skipping vehicle");
            return null;
        }

        // The returned links are already connected, so every exit after this point either hands
        // them to a manager or disposes them.
        Dictionary<AcceptanceId, ComLogicalLink> resourceLinks = GetResourceLinks(pduModule, vehicle, pduDefinitions, moduleResource);

        Dictionary<AcceptanceId, IParameterIdentifier> rxInfo = GetRxInfo(vehicle);

        Tracer.WriteInfo($"Created connection to resource {moduleResource}");

        // A missing ExpectedResponses list becomes an empty array, so the protocol then yields no
        // responses rather than hitting its own null branch.
        IIso22900Protocol protocol = new ExpectedResponseProtocol(pduDefinitions.ExpectedResponses ?? Array.Empty<VehiclePduDefinitionsFile.ExpectedResponse>())
        {
            Name = vehicle.Name,
            ParameterIdentifiers = rxInfo
        };

        if (CheckVehicleOnline(rxInfo, resourceLinks, protocol))
        {
            // The manager takes over the connected links; they are not disposed here.
            return new CanLinkManager(pduModule, resourceLinks, protocol);
        }
        else
        {
            // Dispose the comlogical links
            foreach (ComLogicalLink x in resourceLinks.Values)
            {
                x.Dispose();
            }
            return null;
        }
    }

    /// <summary>
    /// Maps each data definition's acceptance ID to a link, creating one link per distinct
    /// ComLogicalLink Guid and sharing it between definitions with the same Guid. A repeated
    /// acceptance ID makes Dictionary.Add throw; null DataDefinitions yield an empty map.
    /// </summary>
    private static Dictionary<AcceptanceId, ComLogicalLink> GetResourceLinks(Module module, VehiclePduDefinitionsFile.Vehicle vehicleDefinition, VehiclePduDefinitionsFile.VehiclePduDefinitions pduDefinitions, ModuleDescriptionFile.Resource moduleResource)
    {
        Dictionary<Guid, ComLogicalLink> logicalLinks = [];
        Dictionary<AcceptanceId, ComLogicalLink> resourceLinks = [];

        if (vehicleDefinition.DataDefinitions is null)
        {
            Tracer.WriteError($"No data definitions found for vehicle {vehicleDefinition.Name}");
            return resourceLinks;
        }

        foreach (VehiclePduDefinitionsFile.DataDefinition dataDefinition in vehicleDefinition.DataDefinitions)
        {
            if (!logicalLinks.ContainsKey(dataDefinition.ComLogicalLink))
            {
                // When no matching link definition exists, nothing is recorded for this Guid. Each
                // later data definition with the same Guid therefore creates a link and repeats
                // the lookup.
                ComLogicalLink link = module.CreateComLogicalLink(moduleResource.Id);

                VehiclePduDefinitionsFile.ComLogicalLink? linkDefinition = pduDefinitions.ComLogicalLinks?.FirstOrDefault(x => x.Id == dataDefinition.ComLogicalLink);

                if (linkDefinition is null)
                {
                    Tracer.WriteError($"Could not find comlink definition for link {dataDefinition.ComLogicalLink}, skipping ParameterIdentifiers");
                    continue;
                }

                if (linkDefinition.ComParameters is not null)
                {
                    link.SetComParameters(GetComParameters(linkDefinition.ComParameters));
                }

                if (linkDefinition.UniqueResponseIdentifierTable is not null)
                {
                    foreach (VehiclePduDefinitionsFile.UniqueResponseIdentifier responseIdentifier in linkDefinition.UniqueResponseIdentifierTable)
                    {
                        if (responseIdentifier.ComParameters is not null)
                        {
                            // Each unique response identifier gets its own parameter set, applied
                            // for that identifier's Value on top of the link-wide parameters set
                            // just above.
                            link.SetComParameterValues(responseIdentifier.Value, GetComParameters(responseIdentifier.ComParameters), default);
                        }
                    }
                }

                // Connect runs only after the link-wide and per-identifier parameters have been
                // applied.
                link.Connect();
                logicalLinks.Add(dataDefinition.ComLogicalLink, link);
            }

            // Reached both for a newly created link and for a Guid seen earlier, so several
            // acceptance IDs can point at the same link object.
            resourceLinks.Add(dataDefinition.AcceptanceId, logicalLinks[dataDefinition.ComLogicalLink]);
        }

        return resourceLinks;
    }

    /// <summary>
    /// Turns data definitions into parameter identifiers keyed by acceptance ID. It skips any
    /// definition without an identifier, without a service, or with acceptance ID 0. IDs 2 and 3
    /// become numeric and ID 1 becomes ASCII; any other ID is silently dropped. A repeated
    /// acceptance ID makes Add throw.
    /// </summary>
    private static Dictionary<AcceptanceId, IParameterIdentifier> GetRxInfo(VehiclePduDefinitionsFile.Vehicle vehicle)
    {
        Dictionary<AcceptanceId, IParameterIdentifier> rxInfo = [];

        if (vehicle.DataDefinitions is not null)
        {
            foreach (VehiclePduDefinitionsFile.DataDefinition dataDefinition in vehicle.DataDefinitions)
            {
                IParameterIdentifier? parameterIdentifier = null;

                if (dataDefinition.Identifier is null)
                {
                    Tracer.WriteWarning($"Data definition is missing the data identifier in vehicle {vehicle.Id}, skipping data definition.");
                    continue;
                }

                // Used only in log text, e.g. Identifier {0xF1, 0x90} gives "0xF1 0x90 in vehicle
                // …".
                string identifierString = $"0x{BitConverter.ToString(dataDefinition.Identifier).Replace("-", " 0x")} in vehicle {vehicle.Id}.";

                if (dataDefinition.Service is null)
                {
                    Tracer.WriteWarning($"Missing service ID, skipping data definition {identifierString}");
                    continue;
                }

                if (dataDefinition.AcceptanceId == 0)
                {
                    Tracer.WriteInfo($"Missing acceptance ID, skipping data definition {identifierString}");
                    continue;
                }

                // Create a 4 byte array to hold the identifier
                byte[] idBytes = new byte[4];
                // Right-aligns the identifier in four bytes, e.g. {0xF1, 0x90} becomes {0x00,
                // 0x00, 0xF1, 0x90}. An identifier longer than four bytes gives a negative start
                // index and Array.Copy throws.
                Array.Copy(dataDefinition.Identifier, 0, idBytes, 4 - dataDefinition.Identifier.Length, dataDefinition.Identifier.Length);

                // Get the unsigned value
                if (BitConverter.IsLittleEndian)
                {
                    // Reversing on little-endian hosts makes ToInt32 read the bytes as big-endian,
                    // so {0x00, 0x00, 0xF1, 0x90} yields 0xF190 = 61840. A four-byte identifier
                    // with its top bit set yields a negative id.
                    idBytes.AsSpan().Reverse();
                }

                int id = BitConverter.ToInt32(idBytes);
                bool isNumeric;
                // Check which kind of parameter the acceptance ID describes

                switch (dataDefinition.AcceptanceId)
                {
                    case (AcceptanceId)2:
                    case (AcceptanceId)3:
                        isNumeric = true;
                        break;
                    default:
                        isNumeric = false;
                        break;
                }

                // Check if it's a string or numeric parameter
                if (isNumeric)
                {
                    // Only the first byte of Service is passed as the service ID; the original
                    // identifier length is kept alongside the padded value.
                    parameterIdentifier = new NumericParameterIdentifier(dataDefinition.Service[0], id, dataDefinition.Identifier.Length, dataDefinition.DataSize, dataDefinition.ScalingFormula, dataDefinition.UniqueResponseIdentifier);
                }
                else if ((int)dataDefinition.AcceptanceId == 1)
                {
                    parameterIdentifier = new AsciiParameterIdentifier(dataDefinition.Service[0], id, dataDefinition.Identifier.Length, dataDefinition.DataSize, dataDefinition.UniqueResponseIdentifier);
                }

                // If a parameter identifier was created add it to the rxInfo
                if (parameterIdentifier is not null)
                {
                    rxInfo.Add(dataDefinition.AcceptanceId, parameterIdentifier);
                }
            }
        }

        return rxInfo;
    }

    /// <summary>
    /// Converts file com parameters into ComParameter values at the same index. Any entry that is
    /// skipped leaves a default element in its slot, so the result always has the input's length.
    /// </summary>
    private static ReadOnlySpan<ComParameter> GetComParameters(VehiclePduDefinitionsFile.ComParameter[] comParameters)
    {
        ComParameter[] cpArray = new ComParameter[comParameters.Length];

        for (int i = 0; i < comParameters.Length; i++)
        {
            VehiclePduDefinitionsFile.ComParameter comParameter = comParameters[i];

            if (comParameter.Name is null)
            {
                Tracer.WriteWarning("No name specified for comparameter, this is required");
                continue;
            }

            if (comParameter.Value is null)
            {
                Tracer.WriteWarning($"No value specified for comparmeter {comParameter.Name}, this is required");
                continue;
            }

            // This comparamter is a special case, convert the value and add it
            if (comParameter.Name.Equals("CAN_RX_REQUEST_MODE", StringComparison.OrdinalIgnoreCase))
            {
                // Enum.TryParse here is case-sensitive and also accepts numeric strings. If
                // parsing fails, the value falls through to the hex or decimal handling below.
                if (Enum.TryParse(comParameter.Value, out CanRequestMode parsedComParameter))
                {
                    cpArray[i] = new ComParameter(comParameter.Name, (uint)parsedComParameter);
                    continue;
                }
            }

            // Check if it's a hex value
            if (comParameter.Value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                // Convert to whatever format the value is in
                uint value;

                try
                {
                    // Base-16 conversion accepts the 0x prefix, e.g. "0x7E0" becomes 2016. Values
                    // above 0xFFFFFFFF raise OverflowException.
                    value = Convert.ToUInt32(comParameter.Value, 16);
                }
                catch (FormatException ex)
                {
                    Tracer.WriteError($"Specified comparameter {comParameter.Name} contains an invalid value");
                    Tracer.WriteException(ex);

                    continue;
                }
                catch (OverflowException ex)
                {
                    Tracer.WriteError($"Specified comparameter {comParameter.Name} is larger than {uint.MaxValue}");
                    Tracer.WriteException(ex);

                    continue;
                }

                cpArray[i] = new(comParameter.Name, value);
            }
            else
            {
                // Assume it's a base 10 value

                if (uint.TryParse(comParameter.Value, System.Globalization.CultureInfo.InvariantCulture, out uint value))
                {
                    // Decimal text is parsed with the invariant culture, e.g. "500000" becomes
                    // 500000. On failure the slot keeps its default value.
                    cpArray[i] = new ComParameter(comParameter.Name, value);
                }
                else
                {
                    Tracer.WriteError($"Specified comparmeter {comParameter.Name} contains an invalid value");
                }
            }
        }

        return cpArray;
    }

    /// <summary>
    /// Bounds how long CheckVehicleOnline waits while the link's event queue stays empty.
    /// </summary>
    private readonly static TimeSpan maxWait = TimeSpan.FromMilliseconds(750);

    /// <summary>
    /// Returns true without sending anything when no parameter exists for acceptance ID 1. It
    /// returns false when that parameter exists but no link carries acceptance ID 1. Otherwise it
    /// sends the parameter's request and waits for a Received event.
    /// </summary>
    private static bool CheckVehicleOnline(Dictionary<AcceptanceId, IParameterIdentifier> vehicleRxInfo, Dictionary<AcceptanceId, ComLogicalLink> resourceLinks, IIso22900Protocol protocol)
    {
        // Find the rxinfo with the first acceptance ID
        vehicleRxInfo.TryGetValue((AcceptanceId)1, out IParameterIdentifier? paramInfo);

        if (paramInfo is not null && resourceLinks.TryGetValue((AcceptanceId)1, out ComLogicalLink? link))
        {
            DateTime startTime = DateTime.Now;

            // Clears queued events first, so an event left from earlier traffic cannot be taken as
            // the answer to this request.
            link.ClearEventQueue();

            // Only expected responses for this parameter's service byte and unique response
            // identifier are supplied, so other traffic is not matched as a response.
            link.StartCommunication
            (
                paramInfo.RequestMessage,
                protocol.GetExpectedResponsesForService(paramInfo.Service, [paramInfo.UniqueResponseIdentifier]),
                TransmitFlags.TX_ATTS_RX_IDENT_OFF | TransmitFlags.TX_ATTS_TX_CLEAR_OFFLINE | TransmitFlags.TX_ATTS_TX_FAIL2_OFFLINE | TransmitFlags.TX_ATTS_HF_CAN,
                1,
                110,
                0,
                false,
                0
            );
            // Polls without sleeping. The timeout is checked only when the queue is empty, so a
            // steady stream of non-Received events keeps the loop running past maxWait.
            while (true)
            {
                ComLogicalLinkEventItem? eventItem = link.GetEventItem();
                if (eventItem != null && eventItem.EventType == ComLogicalLinkEvent.Received)
                {
                    return true;
                }
                // For example, with a start at t and maxWait of 750 ms, the first empty poll at or
                // after t + 750 ms ends the probe.
                if (eventItem == null && DateTime.Now >= startTime + maxWait)
                {
                    return false;
                }
            }
        }
        // Cannot find rxinfo with a valid acceptance ID
        return paramInfo is null;
    }

    /// <summary>
    /// Supplies response patterns from the PDU file for a given service byte, tagging each one with
    /// the caller's unique response identifiers.
    /// </summary>
    private sealed class ExpectedResponseProtocol(IEnumerable<VehiclePduDefinitionsFile.ExpectedResponse> expectedResponses) : IIso22900Protocol
    {
        private readonly IEnumerable<VehiclePduDefinitionsFile.ExpectedResponse> _expectedResponses = expectedResponses;

        public required string Name { get; init; }

        public required IDictionary<AcceptanceId, IParameterIdentifier> ParameterIdentifiers { get; init; }

        public IEnumerable<ResponseData> GetExpectedResponsesForService(byte service, uint[] uniqueResponseIds)
        {
            List<ResponseData> responseData = [];

            if (_expectedResponses is null)
            {
                Tracer.WriteWarning("Expected responses for this protocol have not been implemented, no valid responses will be recognized");
                return responseData;
            }

            // Only the first byte of each expected response's Service is compared; entries with a
            // null or empty Service never match.
            foreach (VehiclePduDefinitionsFile.ExpectedResponse expectedResponse in _expectedResponses.Where(x => x.Service != null && x.Service.Length > 0 && x.Service[0] == service))
            {
                if (expectedResponse.Responses is null)
                {
                    Tracer.WriteWarning($"No responses defined for service {service} expected responses, skipping expected response");
                    continue;
                }

                foreach (VehiclePduDefinitionsFile.Response response in expectedResponse.Responses)
                {
                    // Check for missing data patterns/masks
                    if (response.Pattern is null || response.Mask is null)
                    {
                        Tracer.WriteWarning("Response data pattern or mask is not defined for vehicle expected responses, skipping response");
                    }
                    else
                    {
                        // Every added response shares the same uniqueResponseIds array that the
                        // caller passed in.
                        responseData.Add(new ResponseData()
                        {
                            ResponseType = response.Type,
                            PatternData = response.Pattern,
                            MaskData = response.Mask,
                            UniqueResponseIds = uniqueResponseIds
                        });
                    }
                }
            }

            return responseData;
        }
    }
}
