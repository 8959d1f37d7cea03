/*
 * Per-variant feature switches and defaults, with Variant naming the OemType. Bool members cover
 * VIN and PIN capture over OBD, WWH-OBD, J1939, UDS and KWP2000, detection of RP1210, J2534 and
 * ELM interfaces, and editor and option choices. Three string sequences list the J2534 APIs and
 * D-PDU module ids to leave out and the preferred J1939 message types. Extra locations and
 * calibration come as interfaces, alongside the tyre, accelerometer and sensor setup defaults.
 */
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using System.Collections.Generic;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.Settings;

public interface IOemFeatures
{
    IAdditionalLocationsLookup AdditionalLocationsLookup { get; }

    double DefaultTyreCorrection { get; }

    bool IsUsingBasicDatabaseUserControl { get; }

    ICalibrationCalculation CalibrationCalculation { get; }

    OemType Variant { get; }

    bool UsePanelPowertrainEditor { get; }

    bool UseAdvancedPowertrainEditor { get; }

    bool EnableEnginePosition { get; }

    bool FrequencyMasksEnabled { get; }

    bool DisplayUnknownVibrations { get; }

    bool AllowAdvancedConfiguration { get; }

    bool AllowCustomObdPids { get; }

    bool EnableObdVinCapture { get; }

    bool EnableWwhObdVinCapture { get; }

    bool EnableJ1939VinCapture { get; }

    bool EnableUdsOnCanVinCapture { get; }

    bool EnableUdsPinOnCanCapture { get; }

    bool EnableKwp2000PinOnIso15765 { get; }

    bool Rp1210VciDetectionEnabled { get; }

    bool J2534VciDetectionEnabled { get; }

    bool ElmVciDetectionEnabled { get; }

    bool EnableRP1210Search { get; }

    bool SignalOptionsAlwaysVisible { get; }

    string DefaultAccelerometer { get; }

    SensorSetup DefaultSensorSetup { get; }

    IEnumerable<string> UnsupportedJ2534Apis { get; }

    IEnumerable<string> UnsupportedDpduModuleIds { get; }

    IEnumerable<string> J1939PreferredMessageTypes { get; }
}
