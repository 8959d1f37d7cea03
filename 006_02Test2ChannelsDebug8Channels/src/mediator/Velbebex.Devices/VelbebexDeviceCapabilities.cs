using Velbebex.Structs;

namespace Velbebex.Devices
{
    public readonly record struct VelbebexDeviceCapabilities(long MemoryLength, double MaxSamplingRateBlock)
    {
    }
}
