using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;

namespace NoiseVibrationHarshness.Gui.ChannelSetup;

// The lists an interface box offers, and the message that tells how to connect it.
public partial class NVHBox
{
    /// <summary>Offers <paramref name="interfaces"/> and <paramref name="sensors"/> in the box's lists.</summary>
    internal void SetAvailableInterfacesAndSensors(IEnumerable<Interface> interfaces, IEnumerable<SensorInput> sensors)
    {
        InterfaceComboBox.Items.Clear();
        InterfaceComboBox.Items.AddRange(interfaces.Cast<object>().ToArray());
        SensorComboBox.Items.Clear();
        SensorComboBox.Items.AddRange(sensors.Cast<object>().ToArray());
    }

    /// <summary>Tells the user where to connect the chosen sensor on the chosen interface.</summary>
    private void UpdateInterfaceConnectionMessage()
    {
        if (InterfaceComboBox.SelectedItem is not Interface selectedInterface || SensorComboBox.SelectedItem is not SensorInput selectedSensor)
        {
            InterfaceConnectionLabel.Text = string.Empty;
            return;
        }

        string interfaceName = string.IsNullOrEmpty(selectedInterface.DisplayName) ? selectedInterface.Name : selectedInterface.DisplayName;
        var format = selectedSensor.IsIepe
            ? interfaceConnectionMessageIepeFormat
            : SensorInterface.IsThreeAxisAvailable(selectedInterface, selectedSensor)
                ? interfaceConnectionMessageThreeAxisFormat
                : interfaceConnectionMessageGenericFormat;

        InterfaceConnectionLabel.Text = string.Format(CultureInfo.CurrentCulture, format, interfaceName, selectedSensor.Name);
    }
}
