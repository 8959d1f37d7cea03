/*
 * Works out which scope channels carry the V, X and strobe signals through a chain of lazily built
 * objects. A feature string read once from FeaturesLookup feeds a ChannelsConfigurationBehaviour,
 * which feeds a ChannelsConfiguration, and the channel indices are looked up from that. The
 * constructors compute nothing. The first call to any getter builds only the steps it depends on,
 * and later calls reuse the cached results. The generic subclass adds the same cached lookup for
 * physical channel objects, cast to the requested channel type.
 */
using System;
using MelnoZa.Common;
using MelnoZa.Common.Security;
using Velbebex.Devices;

internal class ChannelsConfigurationProvider
{
    /// <summary>
    /// Holds three comma-separated layouts, which ChannelsConfigurationBehaviour would split into
    /// "SV------", "SV--" and "SV".
    /// </summary>
    public const string DefaultChannelsConfiguration = "SV------,SV--,SV";

    private readonly Lazy<string> channelsFeature;
    private readonly Lazy<ChannelsConfigurationBehaviour> behaviour;
    private readonly Lazy<ChannelsConfiguration<ChannelsConfigurationBehaviour>> channelsConfiguration;
    private readonly Lazy<ScopeChannelIndex> vChannelIndex;
    private readonly Lazy<ScopeChannelIndex> xChannelIndex;
    private readonly Lazy<ScopeChannelIndex> strobeChannelIndex;
    private readonly IConverter converter;

    public ChannelsConfigurationProvider(IConverter converter)
    {
        this.converter = converter;
        // Each Lazy uses the default thread-safe mode, so concurrent first calls run a factory
        // only once. If a factory throws, that exception is cached and rethrown on every later
        // access.
        channelsFeature = new Lazy<string>(() => FeaturesLookup.GetInstance().GetFeature<string>(au.amv(36423), au.amv(36465)));
        behaviour = new Lazy<ChannelsConfigurationBehaviour>(CreateBehaviour);
        channelsConfiguration = new Lazy<ChannelsConfiguration<ChannelsConfigurationBehaviour>>(CreateChannelsConfiguration);
        vChannelIndex = new Lazy<ScopeChannelIndex>(FindVChannelIndex);
        xChannelIndex = new Lazy<ScopeChannelIndex>(FindXChannelIndex);
        strobeChannelIndex = new Lazy<ScopeChannelIndex>(FindStrobeChannelIndex);
    }

    /// <summary>
    /// The order is fixed, with the V index first and the X index second. The first call may read
    /// the feature and build the whole configuration.
    /// </summary>
    public int[] GetChannelIndices()
    {
        return new[] { (int)GetVChannelIndex(), (int)GetXChannelIndex() };
    }

    public IConverter GetConverter()
    {
        return converter;
    }

    public string GetChannelsFeature()
    {
        return channelsFeature.Value;
    }

    public ChannelsConfigurationBehaviour GetBehaviour()
    {
        return behaviour.Value;
    }

    public ChannelsConfiguration<ChannelsConfigurationBehaviour> GetChannelsConfiguration()
    {
        return channelsConfiguration.Value;
    }

    public ScopeChannelIndex GetVChannelIndex()
    {
        return vChannelIndex.Value;
    }

    public ScopeChannelIndex GetXChannelIndex()
    {
        return xChannelIndex.Value;
    }

    public ScopeChannelIndex GetStrobeChannelIndex()
    {
        return strobeChannelIndex.Value;
    }

    /// <summary>
    /// The factories reach each other only through the public getters. This way the Lazy instances
    /// enforce the order feature, then behaviour, then configuration, and each step is built once.
    /// </summary>
    private ChannelsConfigurationBehaviour CreateBehaviour()
    {
        return new ChannelsConfigurationBehaviour(GetChannelsFeature(), GetConverter());
    }

    private ChannelsConfiguration<ChannelsConfigurationBehaviour> CreateChannelsConfiguration()
    {
        return new ChannelsConfiguration<ChannelsConfigurationBehaviour>(GetBehaviour());
    }

    private ScopeChannelIndex FindVChannelIndex()
    {
        return GetChannelsConfiguration().GetChannelIndexFromChannelTag(ChannelTag.VTag);
    }

    private ScopeChannelIndex FindXChannelIndex()
    {
        return GetChannelsConfiguration().GetChannelIndexFromChannelTag(ChannelTag.XTag);
    }

    /// <summary>
    /// The strobe index comes from its own lookup method rather than from a tag lookup.
    /// </summary>
    private ScopeChannelIndex FindStrobeChannelIndex()
    {
        return GetChannelsConfiguration().GetStrobeChannelChannelIndex();
    }
}

/// <summary>
/// Adds cached physical-channel lookups to the base indices. TChannel must be a reference type
/// implementing IChannel so that the as-casts below compile.
/// </summary>
internal sealed class ChannelsConfigurationProvider<TChannel> : ChannelsConfigurationProvider where TChannel : class, IChannel
{
    private readonly Lazy<TChannel> vChannel;
    private readonly Lazy<TChannel> xChannel;
    private readonly Lazy<TChannel> strobeChannel;

    public ChannelsConfigurationProvider(IConverter converter) : base(converter)
    {
        vChannel = new Lazy<TChannel>(FindVChannel);
        xChannel = new Lazy<TChannel>(FindXChannel);
        strobeChannel = new Lazy<TChannel>(FindStrobeChannel);
    }

    public TChannel GetVChannel()
    {
        return vChannel.Value;
    }

    public TChannel GetXChannel()
    {
        return xChannel.Value;
    }

    public TChannel GetStrobeChannel()
    {
        return strobeChannel.Value;
    }

    private TChannel FindVChannel()
    {
        // The as-cast gives null rather than an exception when the physical channel is not a
        // TChannel, and the Lazy then caches that null.
        return GetChannelsConfiguration().GetPhysicalChannel(ChannelTag.VTag) as TChannel;
    }

    private TChannel FindXChannel()
    {
        return GetChannelsConfiguration().GetPhysicalChannel(ChannelTag.XTag) as TChannel;
    }

    private TChannel FindStrobeChannel()
    {
        return GetChannelsConfiguration().GetPhysicalChannel(ChannelTag.StrobeTag) as TChannel;
    }
}
