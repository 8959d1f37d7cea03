/*
 * Picks the max-channel behaviour for a converter. The product variant "Bratatra" gets a behaviour
 * built without the RPM input type, and every other variant gets the standard behaviour.
 */
namespace NoiseVibrationHarshness.Settings
{
    public static class MaxChannelBehaviourFactory
    {
        public static Oem.IMaxChannelBehavior CreateDevice(Velbebex.Devices.IConverter converter, Tach.TachInputType rpmInputType)
        {
            return (converter.Information.ProductVariant == "Bratatra") ? new Oem.BratatraMaxChannelBehavior(converter) :
                                                                           new Oem.StandardMaxChannelBehavior(converter, rpmInputType);
        }
    }
}
