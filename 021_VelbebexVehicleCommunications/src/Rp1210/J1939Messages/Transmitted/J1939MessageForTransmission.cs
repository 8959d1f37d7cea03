using System.Runtime.CompilerServices;

namespace Velbebex.VehicleCommunications.Rp1210.J1939Messages.Transmitted;

/// <summary>
/// Transmitted J 1939 message.
/// </summary>
public class J1939MessageForTransmission
{
    /// <summary>
    /// Upper bound enforced by the Data setter, and through it by FromArray for any input longer
    /// than 261 bytes.
    /// </summary>
    private const int MaximumDataLength = 255;

    private int parameterGroupNumber;
    private J1939TransportType howToSendLargerMessages;
    private int messagePriority;
    private int sourceAddress;
    private int destinationAddress;
    private byte[]? data;

    /// <summary>
    /// Gets a value indicating the number defined in SAE J1939-71 used to describe the type of message contents.
    /// MUST fill the least significant 18-bits with a valid 18-bit valid PGN in the correct bit arrangement.
    /// The most significant bits then represent the Priority and Data Page but must be filled with zero.
    /// </summary>
    public int ParameterGroupNumber
    {
        get => this.parameterGroupNumber;

        set
        {
            // Only the low 18 bits may be set, so data page and priority bits above them must be
            // zero. 0x3FFFF (262143) is the largest accepted value.
            if (value < 0 || value > 0x3FFFF)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            this.parameterGroupNumber = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating how send larger messages. This allows applications the ability to choose how the API library should
    /// handle messages needing large packaging. If the message is larger than the J1939 packet size this
    /// client requests how the API deals with the message. API's may or may not be able to accommodate the input request and may
    /// substitute the input for a compatible value.
    /// </summary>
    /// <remarks>Try to use safe (RTS/CTS) mode if possible.</remarks>
    public J1939TransportType HowToSendLargerMessages
    {
        get => this.howToSendLargerMessages;
        set => this.howToSendLargerMessages = value;
    }

    /// <summary>
    /// Gets or sets a value indicating the priority the message should be sent on the network.
    /// The value is an unsigned integer between 0 and 7 where 0 is the highest priority
    /// and 7 is the lowest priority. Invalid values or an unsupported priority level may be ignored.
    /// </summary>
    public int MessagePriority
    {
        get => this.messagePriority;

        set
        {
            // Out-of-range values are dropped silently and the previous priority (initially 0) is
            // kept, unlike the other setters, which throw.
            if (value >= 0 && value <= 7)
            {
                this.messagePriority = value;
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating the source of the request.
    /// The value can be 0x00 through 0xFE.
    /// </summary>
    public int SourceAddress
    {
        get => this.sourceAddress;

        set
        {
            // Checked before the range test so that 0xFF gets the broadcast-specific message
            // instead of the generic out-of-range one.
            if (value == 0xFF)
            {
                throw new ArgumentException("0xFF is reserved for broadcast and cannot be used to send messages.", nameof(value));
            }

            if (value < 0 || value > 0xFF)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            this.sourceAddress = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating the target destination of the packet. To send the packet to all
    /// nodes on the network, a value of 0xFF should be put in this field. Values range from
    /// 0x00 through 0xFF.
    /// </summary>
    public int DestinationAddress
    {
        get => this.destinationAddress;

        set
        {
            if (value < 0 || value > 0xFF)
            {
                throw new ArgumentOutOfRangeException(nameof(value));
            }

            this.destinationAddress = value;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="J1939MessageForTransmission" /> should be broadcast to all network nodes.
    /// </summary>
    public bool BroadcastToAllNetworkNodes
    {
        // Derived, not stored: SetDestinationAddressToBroadcast and any assignment of 0xFF to
        // DestinationAddress both make this true.
        get => this.DestinationAddress == 0xFF;
    }

    /// <summary>
    /// Gets or sets the data on which the command is acted. The position of bits in the byte array are defined
    /// in SAE J1939-71 under the parameter group specified. This field MAY be padded with "don't care"
    /// from 0 to 255 bytes. A zero length array is valid for some parameter groups as defined in SAE J1939-71.
    /// </summary>
    public byte[]? Data
    {
        get => this.data;

        set
        {
            if (value is not null && value.Length > MaximumDataLength)
            {
                throw new ArgumentException($"The data is too long: {MaximumDataLength} bytes is the maximum number of bytes allowed!", nameof(value));
            }

            this.data = value;
        }
    }

    /// <summary>
    /// Creates an instance from its array form.
    /// </summary>
    /// <param name="value">The instance as an array.</param>
    /// <returns>The instance.</returns>
    public static J1939MessageForTransmission FromArray(byte[] value)
    {
        // Layout: bytes 0-2 hold the PGN low byte first, byte 3 bit 7 the transport type, byte 4
        // the source, byte 5 the destination, and the rest is data. Exactly 6 bytes gives an
        // empty, non-null Data.
        if (value.Length < 6)
        {
            throw new ArgumentException("At least 6 bytes is required to do this.", nameof(value));
        }

        // The property setters validate here, so a PGN byte 2 above 0x03, a source of 0xFF or more
        // than 255 data bytes throw. Example: bytes 00 EF 01 give PGN 0x01EF00.
        var r = new J1939MessageForTransmission
        {
            ParameterGroupNumber = value[0] + (value[1] << 8) + (value[2] << 16),
            HowToSendLargerMessages = (value[3] & 0x80) != 0 ? J1939TransportType.Best : J1939TransportType.Safe,
            SourceAddress = value[4],
            DestinationAddress = value[5],
            Data = new byte[value.Length - 6]
        };

        // Data was just assigned a fresh array, so it is non-null and already the right length for
        // the copy.
        byte[] d = r.Data;

        for (var i = 0; i < d.Length; i++)
        {
            d[i] = value[i + 6];
        }

        return r;
    }

    /// <summary>
    /// Sets the destination address to broadcast.
    /// </summary>
    /// <remarks>
    /// This is a convenience method that is easy to remember. You
    /// would set this property to 0xFF for the J1939 API to
    /// broadcast this message to all devices of the network, otherwise communication would have to be
    /// initiated with an address claimed node.
    /// </remarks>
    public void SetDestinationAddressToBroadcast()
    {
        this.DestinationAddress = 255;
    }

    /// <summary>
    /// Returns the instance of this class in array form.
    /// </summary>
    /// <returns>The instance as an array.</returns>
    public byte[] ToArray()
    {
        // A null Data serializes as the 6-byte header alone.
        byte[] data = this.Data ?? Array.Empty<byte>(), r;

        r = new byte[6 + data.Length];

        // Example: PGN 0x01EF00 is written as 00 EF 01, the same order FromArray reads back.
        r[1] = (byte)((this.ParameterGroupNumber >> 8) & 0xFF);
        r[2] = (byte)((this.ParameterGroupNumber >> 16) & 0xFF);
        r[0] = (byte)(this.ParameterGroupNumber & 0xFF);

        r[5] = (byte)this.DestinationAddress;
        r[4] = (byte)this.SourceAddress;
        // Bit 7 carries the transport type and bits 0-2 the priority. Best with priority 6 gives
        // 0x86.
        r[3] = (byte)((this.HowToSendLargerMessages == J1939TransportType.Best ? 0x80 : 0) | (this.MessagePriority & 0x7));

        for (var i = 0; i < data.Length; i++)
        {
            r[6 + i] = data[i];
        }

        return r;
    }
}
