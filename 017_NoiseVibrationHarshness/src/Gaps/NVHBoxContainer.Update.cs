using System.Collections.Generic;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness.Gui.ChannelSetup;

public partial class NVHBoxContainer
{
    /// <summary>
    /// Makes each interface box show its configuration: the mode, the interfaces and sensors the mode allows, the
    /// chosen interface, sensor and voltage range, and the scope channel.
    /// </summary>
    private void UpdateNvhBoxControlsToReflectConfigurations(IReadOnlyList<NvhBoxConfiguration> configurations)
    {
        var sensorInterfaceManager = _vibrationSettings?.ChannelsConfiguration.ConfigurationBehaviour.SensorInterfaceManager;

        for (int i = 0; i < _boxes.Count && i < configurations.Count; i++)
        {
            var box = _boxes[i];
            var configuration = configurations[i];

            box.BoxIndex = i;
            box.NvhMode = configuration.NvhBoxMode;
            if (sensorInterfaceManager is not null)
            {
                box.SetAvailableInterfacesAndSensors(
                    sensorInterfaceManager.GetAvailableInterfaces(configuration.NvhBoxMode),
                    sensorInterfaceManager.GetAvailableSensors(configuration.NvhBoxMode, configuration.Sensor.IsIepe));
            }

            box.Interface = configuration.Interface;
            box.Sensor = configuration.Sensor;
            if (configuration.PhysicalChannelIndex is { } channelIndex)
            {
                box.ChannelIndex = channelIndex;
            }

            SetVibrationBoxVoltageRange(configuration, box);
        }
    }
}
