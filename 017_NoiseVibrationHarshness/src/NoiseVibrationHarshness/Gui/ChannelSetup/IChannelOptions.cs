/*
 * Channel option hooks: refresh each NVH box's less-than-three-channels flag, and fill the sensor
 * mode list.
 */
using QuavoRix.EventTypes;

namespace NoiseVibrationHarshness.Gui.ChannelSetup;

public interface IChannelOptions
{
    void UpdateEachNvhBoxControlsIsLessThanThreeChannelsProperty();

    void InitializeSensorModeList();
}
