namespace MelnoZa.Common
{
    /// <summary>
    /// The kind of a <see cref="ChannelTag"/>; each value is the character that stands for it in a channel
    /// notation such as "TAB". Digits stand for numbered channels (<see cref="Unknown"/>).
    /// </summary>
    public enum ChannelTagType
    {
        /// <summary>An empty place in a channel notation.</summary>
        Null = '-',

        /// <summary>A numbered channel (the tag carries the channel number).</summary>
        Unknown = '#',
        J2534Output = Unknown,
        PhysicalChannel = Unknown,

        A = 'A',
        B = 'B',
        C = 'C',
        D = 'D',
        E = 'E',
        F = 'F',
        G = 'G',
        H = 'H',

        /// <summary>The strobe channel.</summary>
        T = 'T',
        V = 'V',

        /// <summary>An available (unused) channel.</summary>
        W = 'W',
        X = 'X'
    }

    /// <summary>What a channel configuration needs from its owner: the scope and the channel notation in use.</summary>
    public interface IChannelsConfigurationBehaviour
    {
        Velbebex.Devices.IConverter Converter { get; }

        ChannelTags GetCompositeChannelsConfiguration();
    }
}
