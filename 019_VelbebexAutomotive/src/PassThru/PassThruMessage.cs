/*
 * Mirrors the native J2534 pass-thru message as a packed struct that can be passed to the read,
 * write, filter and ioctl delegates, and adds helpers that interpret its payload. The payload
 * lives in a fixed 4128-byte buffer allocated by the constructor. The Data setter copies into that
 * buffer and records the length in dataSize, and the payload helpers trim by that length through
 * GetDataWithoutPadding. For CAN and ISO 15765 messages, the flag fields decide extended
 * addressing and CAN ID width. The nested serializable class copies the fields in both directions,
 * so a message can round-trip through XML with only the used bytes written.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
using BinaryPrimitives = System.Buffers.Binary.BinaryPrimitives;
using Velbebex.Collections.Generic;
using Velbebex.Collections;

namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// Sequential layout with Pack = 1 makes the fields, in declaration order, match the native
    /// struct byte for byte. Properties take no space, so only reordering or adding fields changes
    /// the layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PassThruMessage
    {
        internal readonly UInt32 ProtocolId;

        /// <summary>
        /// This is the only constructor that allocates the payload buffer. A default instance has a
        /// null buffer, so the Data setter needs an instance made here.
        /// </summary>
        public PassThruMessage(UInt32 protocolId)
        {
            ProtocolId = protocolId;
            // 4128 must equal the SizeConst of the ByValArray, so the marshaler can copy the array
            // inline.
            data = new byte[4128];
        }

        public readonly J2534ProtocolId Protocol => (J2534ProtocolId)ProtocolId;

        public RxStatus RxStatus;

        public TxFlags TxFlags;

        public UInt32 Timestamp;

        /// <summary>
        /// Number of meaningful bytes in data; it is set only through the Data setter.
        /// </summary>
        private UInt32 dataSize;

        public readonly UInt32 DataSize => dataSize;

        public UInt32 ExtraDataIndex;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4128)]
        private readonly byte[] data;

        public byte[] Data
        {
            // Returns the whole fixed buffer by reference, padding included; GetDataWithoutPadding
            // returns only the used bytes.
            readonly get => data;
            set
            {
                // Assigning writes into the existing buffer instead of replacing it, so the
                // marshaled array stays 4128 bytes, and a longer value makes Array.Copy throw.
                // Example: assigning 6 bytes sets dataSize to 6 and overwrites bytes 0 to 5, while
                // later bytes keep their old contents. Null sets the size to 0 and leaves the
                // buffer untouched.
                dataSize = value is null ? 0 : (uint)value.Length;
                if (value is not null)
                {
                    Array.Copy(value, data, DataSize);
                }
            }
        }

        /// <summary>
        /// Only ISO 15765 messages report extended addressing, taken from the receive status flags;
        /// other protocols give false.
        /// </summary>
        public readonly bool ReceivedMessageUsesExtendedAddressing
        {
            get
            {
                if (Protocol == J2534ProtocolId.Iso15765)
                    return RxStatus.HasFlag(J2534.RxStatus.ExtendedAddress);
                else
                    return false;
            }
        }

        public readonly bool UsesExtendedAddressingWhenSending
        {
            get
            {
                if (Protocol == J2534ProtocolId.Iso15765)
                    return TxFlags.HasFlag(J2534.TxFlags.UsesExtendedAddressing);
                else
                    return false;
            }
        }

        /// <summary>
        /// For CAN and ISO 15765 messages without extended addressing, the first four payload bytes
        /// hold the CAN ID big-endian, so bytes 00 00 07 E8 give 0x7E8. Other protocols and
        /// extended-addressed messages give null.
        /// </summary>
        public readonly uint? ReceivedMessageCanId
        {
            get
            {
                uint? result = null;

                if (ProtocolSupportsCanId)
                {
                    if (Data.Length >= 4)
                    {
                        if (!ReceivedMessageUsesExtendedAddressing)
                        {
                            result = BinaryPrimitives.ReadUInt32BigEndian(Data);
                        }
                    }
                }

                return result;
            }
        }

        public readonly bool ProtocolSupportsCanId => Protocol == J2534ProtocolId.Can
            || Protocol == J2534ProtocolId.Iso15765;

        /// <summary>
        /// The width of the ID to send is chosen from the 29-bit transmit flag, and an absent flag
        /// means 11 bits. Non-CAN protocols give null.
        /// </summary>
        public readonly CanIdSize? CanIdSizeForMessageSending
        {
            get
            {
                CanIdSize? result = null;

                if (ProtocolSupportsCanId)
                {
                    if (TxFlags.HasFlag(J2534.TxFlags.CAN_29BIT_ID))
                        result = CanIdSize.CanIdWith29Bits;
                    else
                        result = CanIdSize.CanIdWith11Bits;
                }

                return result;
            }
        }

        /// <summary>
        /// Same choice on the receive side, driven by the receive status flag instead of the
        /// transmit flags.
        /// </summary>
        public readonly CanIdSize? ReceivedMessageCanIdSize
        {
            get
            {
                CanIdSize? result = null;

                if (ProtocolSupportsCanId)
                {
                    if (RxStatus.HasFlag(J2534.RxStatus.FiveByteCanIds))
                        result = CanIdSize.CanIdWith29Bits;
                    else
                        result = CanIdSize.CanIdWith11Bits;
                }

                return result;
            }
        }

        /// <summary>
        /// Deserializes the XML into the serializable form and converts it to a message; a null
        /// result becomes an XmlException.
        /// </summary>
        public static PassThruMessage FromXml(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PassThruMessageSerializable));

            using StringReader str = new(xml);
            using var reader = XmlReader.Create(str);

            var messageSerializable = (PassThruMessageSerializable?)serializer.Deserialize(reader);
            if (messageSerializable is null)
            {
                throw new XmlException("The provided data could not be deserialized into a valid pass-thru message.");
            }

            return messageSerializable.ToPassThruMessage();
        }

        public readonly string ToXml()
        {
            // The serializable copy holds only the used payload bytes, so padding is never
            // written.
            var serialized = new PassThruMessageSerializable(this);

            XmlSerializer serializer = new(typeof(PassThruMessageSerializable));

            using StringWriter str = new();

            serializer.Serialize(str, serialized);
            return str.ToString();
        }

        public readonly byte[] GetDataWithoutPadding()
        {
            return Data.CopyToNewArrayOfLength(DataSize);
        }

        /// <summary>
        /// A maximumByteCount of 0 or less means no limit. With bytes 01 AB FF, a limit of 2 gives
        /// "[01,AB ...]" and no limit gives "[01,AB,FF]".
        /// </summary>
        public readonly string GetDataAsHexString(int maximumByteCount = 0)
        {
            string result;

            ReadOnlySpan<byte> data = GetDataWithoutPadding();

            if (data.Length > maximumByteCount && maximumByteCount > 0)
            {
                data = data[..maximumByteCount];
                result = $"[{string.Join(",", data.ToArray().Select(b => b.ToString("X2")))} ...]";
            }
            else
            {
                result = $"[{string.Join(",", data.ToArray().Select(b => b.ToString("X2")))}]";
            }
            
            return result;
        }

        /// <summary>
        /// Reads a UDS ReadDataByIdentifier positive response (service byte 0x62) that follows the
        /// four-byte CAN ID. Bytes 5 and 6 are the big-endian DID, and everything from byte 7 on is
        /// taken as its value. Example: 00 00 07 E8 62 F1 90 41 42 gives DID 0xF190 with value 41
        /// 42. Only one DID is parsed, and null is returned when the protocol is not CAN-based or
        /// the checks fail.
        /// </summary>
        public readonly UdsDidResponseData? GetSingleUdsDidResponseValue()
        {
            UdsDidResponseData? result = null;

            ReadOnlySpan<byte> data = GetDataWithoutPadding();

            if (ProtocolSupportsCanId
                && data.ValueAtIndexEquals<byte>(4, 0x62)    
                && data.IndexValid(7))
            {
                Did did = (Did)BinaryPrimitives.ReadUInt16BigEndian(data.Slice(5));
                var value = data.Slice(7);

                result = new UdsDidResponseData(did, value.ToArray());
            }

            return result;
        }

        /// <summary>
        /// Class form of the message for XmlSerializer, which works through a public parameterless
        /// constructor and public settable properties rather than the struct's private fields.
        /// </summary>
        [XmlRoot("PassThruMessage")]
        [Serializable]
        public class PassThruMessageSerializable
        {
            private uint protocol;
            private uint rxStatus;
            private uint txFlags;
            private uint timestamp;
            private uint extraDataIndex;
            private byte[] data;

            public PassThruMessageSerializable()
            {
            }

            /// <summary>
            /// SetsRequiredMembers lets callers use this constructor without an object initializer,
            /// since it assigns every required property.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
            public PassThruMessageSerializable(PassThruMessage message)
            {
                Protocol = (uint)message.Protocol;
                RxStatus = (uint)message.RxStatus;
                TxFlags = (uint)message.TxFlags;
                Timestamp = message.Timestamp;
                ExtraDataIndex = message.ExtraDataIndex;
                // Copies only DataSize bytes, so the hexBinary element holds just the used
                // payload.
                Data = message.GetDataWithoutPadding();
            }

            public required uint Protocol
            {
                get => protocol;
                set => protocol = value;
            }

            public required uint RxStatus
            {
                get => rxStatus;
                set => rxStatus = value;
            }

            public required uint TxFlags
            {
                get => txFlags;
                set => txFlags = value;
            }

            public required uint Timestamp
            {
                get => timestamp;
                set => timestamp = value;
            }

            public required uint ExtraDataIndex
            {
                get => extraDataIndex;
                set => extraDataIndex = value;
            }

            /// <summary>
            /// The payload is written as a single hex string element.
            /// </summary>
            [XmlElement(DataType = "hexBinary")]
            public required byte[] Data
            {
                get => data;
                set => data = value;
            }

            public PassThruMessage ToPassThruMessage()
            {
                // Goes through the protocol constructor so the 4128-byte buffer exists before the
                // Data setter copies into it and sets DataSize; Data longer than 4128 bytes throws
                // here.
                var result = new PassThruMessage(Protocol)
                {
                    RxStatus = (RxStatus)RxStatus,
                    TxFlags = (TxFlags)TxFlags,
                    Timestamp = Timestamp,
                    ExtraDataIndex = ExtraDataIndex,
                    Data = Data,
                };

                return result;
            }
        }
    }
}
