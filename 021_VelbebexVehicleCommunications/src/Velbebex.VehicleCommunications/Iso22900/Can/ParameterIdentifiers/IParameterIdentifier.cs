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
        ReadOnlySpan<byte> IdentifierBytes
        { get
            {
                Span<byte> bytes = BitConverter.GetBytes(Identifier);
                if (BitConverter.IsLittleEndian)
                {
                    bytes.Reverse();
                }
                return bytes.Slice(bytes.Length - IdentifierSize);
            } }
        byte[] RequestMessage
        { get
            {
                var identifierBytes = IdentifierBytes;
                var bytes = new byte[1 + identifierBytes.Length];
                int i = 0;
                bytes[i] = Service;
                i += 1;
                {
                    var b = new Span<byte>(bytes);
                    identifierBytes.CopyTo(b.Slice(i, identifierBytes.Length));
                }
                return bytes;
            } }

        int ResponseSize { get; }
        uint UniqueResponseIdentifier { get; set; }
    }
}
