using Velbebex.Common.Dal;

namespace Velbebex.Devices;

// Members of PS4000A that its other files call and none of them holds.
public sealed partial class PS4000A
{
    /// <summary>Separator of the fields in the driver's information strings.</summary>
    private static readonly char[] ArrayOfOne = { ' ' };

    /// <summary>Sample interval units per second of the interval passed to the streaming call (ns per us).</summary>
    private const double ActiveMicroSeconds = 1000;

    /// <summary>ADC counts over a full input range.</summary>
    private const double ActiveRange = 65534;

    /// <summary>Smallest overview buffer of a streaming capture (samples).</summary>
    private const long MinimumOverviewBufferSize = 1;

    private static DeviceVariant ResolveVariant(string variantInfo) => DeviceVariantExtensions.FromVariantInfo(variantInfo);
}
