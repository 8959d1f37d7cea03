/*
 * Describes a parameter whose response bytes are read as ASCII text, carrying the service byte,
 * identifier, sizes and mask that the request code needs.
 */
using Velbebex.VehicleCommunications.Iso22900.Files;
using ModuleDescriptionFile = Velbebex.VehicleCommunications.Iso22900.Files.ModuleDescriptionFile;
using System;
using System.Text;

namespace Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers
{
    public record AsciiParameterIdentifier(byte Service, int Identifier, int IdentifierSize, int ResponseSize, int IdentifierMask = 0) : IParameterIdentifier<string>
    {
        /// <summary>
        /// Only this constructor sets UniqueResponseIdentifier; the primary one leaves the
        /// NonSpecific default.
        /// </summary>
        public AsciiParameterIdentifier(byte service, int identifier, int identifierSize, int responseSize, uint uniqueResponseIdentifier, int identifierMask = 0):this(service, identifier, identifierSize, responseSize, identifierMask)
        {
            UniqueResponseIdentifier = uniqueResponseIdentifier;
        }

        /// <summary>
        /// Decodes the response span into a string through Encoding.ASCII.
        /// </summary>
        public SpanConverter<string> Converter => Encoding.ASCII.GetString;

        public uint UniqueResponseIdentifier { get; set; } = ModuleDescriptionFile.Protocol.NonSpecific;
    }
}
