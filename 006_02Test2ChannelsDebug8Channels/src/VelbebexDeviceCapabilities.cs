
/*
 * Immutable value record holding two device limits: MemoryLength and MaxSamplingRateBlock.
 */
namespace Velbebex.Devices
{
    public sealed record VelbebexDeviceCapabilities(long MemoryLength, double MaxSamplingRateBlock)
    {
    }
}
