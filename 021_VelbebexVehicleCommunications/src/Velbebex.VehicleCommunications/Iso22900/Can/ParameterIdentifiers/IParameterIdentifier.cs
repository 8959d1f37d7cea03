/*
 * Describes a parameter request by its service byte, identifier, sizes, mask and unique response
 * identifier, and builds the request bytes from it. IdentifierBytes turns Identifier into its low
 * IdentifierSize bytes, most significant first, and RequestMessage puts Service in front of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers
{
    public interface IParameterIdentifier
    {
        byte Service { get; }
        int Identifier { get; }
        int IdentifierMask { get; }
        int IdentifierSize { get;}
        int ResponseSize { get; }
        uint UniqueResponseIdentifier { get; set; }
    }

    // net48 has no default interface members: the members built from the identifier are extensions.
    public static class ParameterIdentifierExtensions
    {
    extension(IParameterIdentifier)
    {
        /// <summary>Marks a unique response identifier or a receive cycle count that does not apply.</summary>
        public static int ProtocolInapplicable => -1;
    }

    extension(IParameterIdentifier parameterIdentifier)
    {
        public ReadOnlySpan<byte> IdentifierBytes
        { get
            {
                // GetBytes yields four bytes in machine order; reversing them on little-endian
                // hosts puts the most significant byte first.
                Span<byte> bytes = BitConverter.GetBytes(parameterIdentifier.Identifier);
                if (BitConverter.IsLittleEndian)
                {
                    bytes.Reverse();
                }
                // Keeps the low-order bytes, so Identifier 0x1234 with IdentifierSize 2 gives 12
                // 34; a size above four or below zero makes Slice throw.
                return bytes.Slice(bytes.Length - parameterIdentifier.IdentifierSize);
            } }
        public byte[] RequestMessage
        { get
            {
                var identifierBytes = parameterIdentifier.IdentifierBytes;
                // One service byte followed by the identifier bytes, so Service 0x10 with that
                // identifier gives 10 12 34.
                var bytes = new byte[1 + identifierBytes.Length];
                int i = 0;
                bytes[i] = parameterIdentifier.Service;
                i += 1;
                {
                    var b = new Span<byte>(bytes);
                    identifierBytes.CopyTo(b.Slice(i, identifierBytes.Length));
                }
                return bytes;
            } }

    }
    }
}
