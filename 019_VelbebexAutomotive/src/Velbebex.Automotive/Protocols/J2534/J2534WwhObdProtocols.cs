/*
 * Maps OBD-II protocols and protocol strings to ProtocolDescriptor objects that wrap a Connect
 * method, with ConnectionCache holding one lazily created descriptor per slot. GetProtocolName
 * turns an ObdiiProtocol value into a string from StringTable. ResolveConnection compares a string
 * against looked-up keys and returns the matching cached descriptor. ResolveVciConnection does the
 * same from connection details or a VciAndProtocol, wrapping the descriptor in a ProtocolBinding
 * with a second looked-up string. Both resolvers fill and read the same slots, so whichever runs
 * first creates a slot's descriptor and later calls reuse that instance.
 */
using System;
using System.ComponentModel;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;

internal static class ProtocolRegistry
{
    /// <summary>
    /// Static nullable slots that start null and are filled on first use by ??= in either resolver;
    /// nothing here resets them afterwards.
    /// </summary>
    private static class ConnectionCache
    {
        public static ProtocolDescriptor? J1850PwmConnection;
        public static ProtocolDescriptor? Iso15765Connection;
        public static ProtocolDescriptor? Iso14230Connection;
        public static ProtocolDescriptor? Iso9141Connection;
        public static ProtocolDescriptor? J1850VpwConnection;
    }
    public const string Iso14230Name = "ISO14230";
    public const string J1850PwmName = "J1850PWM";
    public const string Iso15765Name = "ISO15765";
    public const string Iso9141Name = "ISO9141";
    public const string J1850VpwName = "J1850VPW";

    /// <summary>
    /// Handles only five enum members; any other value, including an undefined cast integer, throws
    /// InvalidEnumArgumentException whose message joins two looked-up strings with the value.
    /// </summary>
    public static string GetProtocolName(Velbebex.Automotive.OBD.ObdiiProtocol protocol)
    {
        string J2534ProtocolString;
        switch (protocol)
        {
            case ObdiiProtocol.ISO14230:
                J2534ProtocolString = StringTable.Lookup(17834);
                break;
            case ObdiiProtocol.ISO15765:
                J2534ProtocolString = StringTable.Lookup(17695);
                break;
            case ObdiiProtocol.ISO9141:
                J2534ProtocolString = StringTable.Lookup(17664);
                break;
            case ObdiiProtocol.SAEJ1850PWM:
                J2534ProtocolString = StringTable.Lookup(17602);
                break;
            case ObdiiProtocol.SAEJ1850VPW:
                J2534ProtocolString = StringTable.Lookup(17611);
                break;
            default:
                throw new InvalidEnumArgumentException($"{StringTable.Lookup(17660)}{StringTable.Lookup(17484)}{protocol}");
        }

        return J2534ProtocolString;
    }
    
    /// <summary>
    /// Tests the string against five looked-up keys in order and returns the slot of the first
    /// match, so the earliest equal key wins. A string that matches none throws
    /// NotImplementedException instead of returning null.
    /// </summary>
    public static ProtocolDescriptor ResolveConnection(string protocol)
    {
        // ??= builds a new ProtocolDescriptor only while the slot is null. For example, two calls
        // with the same matching string return the same descriptor instance, and a later
        // ResolveVciConnection hit on that slot returns it too.
        ProtocolDescriptor returnMethod =
            
            protocol == StringTable.Lookup(17973) ?
                
                ConnectionCache.J1850PwmConnection ??=
                    new ProtocolDescriptor(
                        DiagnosticProtocolSession.Connect)
                
                : protocol == StringTable.Lookup(17982) ?

                    ConnectionCache.Iso15765Connection ??=
                        new ProtocolDescriptor(
                            Iso15765Base.Connect)

                    : protocol == StringTable.Lookup(17959) ?

                        ConnectionCache.Iso14230Connection ??=
                            new ProtocolDescriptor(
                                Iso9141Protocol.Connect)

                        : protocol == StringTable.Lookup(17967) ?

                            ConnectionCache.Iso9141Connection ??=
                                new ProtocolDescriptor(
                                    Iso14230Protocol.Connect)

                            : protocol == StringTable.Lookup(18896) ?

                                ConnectionCache.J1850VpwConnection ??=
                                    new ProtocolDescriptor(
                                        J1850PwmProtocol.Connect)

                                :
                                throw new NotImplementedException();

        return returnMethod;
    }
    
    /// <summary>
    /// Returns null, rather than throwing, when nothing matches. When connectDetails is non-null it
    /// decides the result alone and vciAndProtocol is not read.
    /// </summary>
    public static ProtocolBinding? ResolveVciConnection(
        VciAndProtocol vciAndProtocol,
        Velbebex.Automotive.VehicleTypeDefinitions.General.Connection? connectDetails)
    {
        if (connectDetails != null)
        {
            // Only a PassThruConnection reporting SingleObdiiOrUdsProtocolItemPresent produces a
            // binding, and it always uses the Iso15765Connection slot; any other non-null details
            // give null.
            if (connectDetails is PassThruConnection passThruConnection && passThruConnection.SingleObdiiOrUdsProtocolItemPresent)
            {
                return new ProtocolBinding(
                    ConnectionCache.Iso15765Connection ??=
                        new ProtocolDescriptor(
                            Iso15765Base.Connect),
                    StringTable.Lookup(18781));
            }

            return null;
        }

        // The later checks compare with string ==, which is ordinal and case-sensitive, so only an
        // exact match against a looked-up key succeeds.
        string protocol = vciAndProtocol.Protocol;
        if (protocol == null)
        {
            return null;
        }

        if (protocol == StringTable.Lookup(18764))
        {
            // Each binding pairs a shared cached descriptor with a second looked-up string that is
            // distinct per branch.
            return new ProtocolBinding(
                ConnectionCache.Iso9141Connection ??=
                    new ProtocolDescriptor(
                        Iso14230Protocol.Connect),
                StringTable.Lookup(18694));
        }

        if (protocol == StringTable.Lookup(18806))
        {
            return new ProtocolBinding(
                ConnectionCache.J1850VpwConnection ??=
                    new ProtocolDescriptor(
                        J1850PwmProtocol.Connect),
                StringTable.Lookup(18731));
        }

        if (protocol == StringTable.Lookup(18786))
        {
            return new ProtocolBinding(
                ConnectionCache.Iso14230Connection ??=
                    new ProtocolDescriptor(
                        Iso9141Protocol.Connect),
                StringTable.Lookup(18687));
        }

        // Four different keys all lead to the Iso15765Connection slot, with the same second string
        // as the connection-details path.
        if (protocol == StringTable.Lookup(18795)
            || protocol == StringTable.Lookup(18711)
            || protocol == StringTable.Lookup(18707)
            || protocol == StringTable.Lookup(18715))
        {
            return new ProtocolBinding(
                ConnectionCache.Iso15765Connection ??=
                    new ProtocolDescriptor(
                        Iso15765Base.Connect),
                StringTable.Lookup(18781));
        }

        if (protocol == StringTable.Lookup(18808))
        {
            return new ProtocolBinding(
                ConnectionCache.J1850PwmConnection ??=
                    new ProtocolDescriptor(
                        DiagnosticProtocolSession.Connect),
                StringTable.Lookup(18666));
        }

        // A non-null string that matches none of the keys also ends here as null.
        return null;
    }
}
