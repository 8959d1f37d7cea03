/*
 * Keeps the list of NVH box configurations, each holding a mode, interface, sensor and voltage
 * range, and rebuilds that list from the sensor setup, connected probes, a requested interface
 * count or saved XML. The channel configuration is fetched through the supplied function each time
 * it is needed, so the converter, sensor interface manager and channel limits are read as they
 * currently are. List changes end in NotifyConfigurationChanged, which invokes the callback given
 * to the constructor. Boxes created here have their sensor-change event hooked, so a sensor change
 * is re-raised with the box's index through NvhBoxConfigurationSensorChanged. The AdvancedMode
 * setting is tracked from the advanced options and feeds voltage range selection for boxes built
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QuavoRix;
using MelnoZa.Common;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.Settings.HardwareConfiguration.Sensor;
using Velbebex.Automotive;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Numerics;
using NoiseVibrationHarshness.Tach;

namespace NoiseVibrationHarshness.Settings.HardwareConfiguration;

public class NvhHardwareConfiguration
{
    /// <summary>The key of the common option that holds the road speed unit.</summary>
    public const string SingletonRoadSpeed = MelnoZa.Common.Options.OptionConstants.MeasuredValues.RoadSpeedUnit;

    /// <summary>The full scale of the accelerometers, in g.</summary>
    public const decimal AccelerometerRangeMetersPerSecond2InG = 50m;

    /// <summary>The full scale of the microphones (times 50 Pa).</summary>
    public const decimal MicrophoneRangeInBar = 2m;

    /// <summary>The lowest value the signal quality indicator of an interface box shows.</summary>
    public const double SignalQualityMinimum = 0.0;

    /// <summary>
    /// Mutated in place and exposed directly by NvhBoxConfigurations, so callers holding that
    /// read-only view see every later change.
    /// </summary>
    private readonly List<NvhBoxConfiguration> _nvhBoxConfigurations = [];
    /// <summary>
    /// Invoked on every use instead of cached, so each call sees the current converter, sensor
    /// interface manager and channel limits.
    /// </summary>
    private readonly Func<ChannelsConfiguration<NvhChannelsConfigurationBehaviour>> _getChannelConfigurationFunction;
    private readonly IOemFeatures _oemFeatures;
    /// <summary>
    /// Written only by UpdateAdvancedMode and read only when a box is built or loaded, so boxes
    /// that already exist keep their voltage ranges when the setting changes.
    /// </summary>
    private bool _useAdvancedModes;
    /// <summary>
    /// Nullable because LoadFromXml detaches it while assigning SensorSetup and restores it
    /// afterwards, which silences notifications during that step.
    /// </summary>
    private Action? _configurationUpdated;
    private SensorSetup _sensorSetup;
    /// <summary>
    /// Forces the SensorSetup setter to reconfigure even for an unchanged value; the setter clears
    /// it once it has acted.
    /// </summary>
    private bool _isSingleChannelVersion;

    public NvhHardwareConfiguration(Action notifyConfigurationChanged,
                                    Func<ChannelsConfiguration<NvhChannelsConfigurationBehaviour>> getChannelConfigurationFunction,
                                    IOemFeatures oemFeatures,
                                    AdvancedOptions advancedOptions)
    {
        // Starts false until the first AdvancedMode change arrives through this subscription.
        advancedOptions.SettingChanged += UpdateAdvancedMode;
        _configurationUpdated = notifyConfigurationChanged;
        _getChannelConfigurationFunction = getChannelConfigurationFunction;
        _oemFeatures = oemFeatures;
    }

    /// <summary>
    /// Fired when the sensor list needs to be initialised (after selecting HVI from the config file)
    /// </summary>
    public event EventHandler? SensorListRequiresInitialization;

    /// <summary>
    /// Fired when a NVH box configuration sensor is changed,
    /// passes the index of the NVH box configuration, and the new sensor.
    /// </summary>
    public event Action<int, SensorInput>? NvhBoxConfigurationSensorChanged;

    public IReadOnlyList<NvhBoxConfiguration> NvhBoxConfigurations => _nvhBoxConfigurations;

    /// <summary>
    /// With no boxes, falls back to the first supported sensor that is not a microphone; otherwise
    /// takes the highest frequency response among the boxes' sensors.
    /// </summary>
    public int MaximumSensorFrequencyResponseInHz => NvhBoxConfigurations.Count is 0
        ? SensorInterface.GetSupportedSensors().FirstOrDefault(s => s.IsMicrophone is false).SensorFrequencyResponse
        : NvhBoxConfigurations.Select(c => c.Sensor.SensorFrequencyResponse).Max();

    /// <summary>
    /// Takes the largest of the per-sensor minimum rates, the strictest one: sensors needing at
    /// least 1000 and 2000 give 2000.
    /// </summary>
    public int MinSensorSampleRate => NvhBoxConfigurations.Count is 0
        ? SensorInterface.GetSupportedSensors().FirstOrDefault(s => s.IsMicrophone is false).MinSampleRate
        : NvhBoxConfigurations.Select(c => c.Sensor.MinSampleRate).Max();

    /// <summary>
    /// Gets or sets the sensor setup.
    /// </summary>
    public SensorSetup SensorSetup
    {
        get => _sensorSetup;
        set
        {
            // Forces a reconfigure for an unchanged value when the list is empty but a converter
            // is present.
            bool nvhBoxConfigurationsEmpty = NvhBoxConfigurations.Count is 0 && _getChannelConfigurationFunction().ConfigurationBehaviour.Converter is not null;
            // A single-channel version with a converter also forces a reconfigure for an unchanged
            // value.
            bool sensorSetupRequiresUpdate = IsSingleChannelVersion && _getChannelConfigurationFunction().ConfigurationBehaviour.Converter is not null;
            if (_sensorSetup != value || nvhBoxConfigurationsEmpty || sensorSetupRequiresUpdate)
            {
                _sensorSetup = value;
                // Only the concrete OemFeatures type rebuilds the boxes; for other IOemFeatures
                // the setter just stores the value.
                if (_oemFeatures is OemFeatures)
                {
                    Configure();
                }

                // Cleared whether or not Configure ran, so a later assignment of the same value is
                // not forced again.
                if (IsSingleChannelVersion)
                {
                    IsSingleChannelVersion = false;
                }
            }
        }
    }

    public bool IsIepe => NvhBoxConfigurations.Any(nb => nb.Sensor.IsIepe);

    public int OutputCount => NvhBoxConfigurations.Sum(nb => nb.Interface.EnabledXyzAxesCount);

    /// <summary>
    /// Interfaces whose name contains "Bnc" count their hardware outputs; all others count enabled
    /// axes, the same as OutputCount.
    /// </summary>
    public int PhysicalOutputCount => NvhBoxConfigurations.Sum(nb => (nb.Interface.Name.Contains("Bnc") ? nb.Interface.HardwareOutputCount : nb.Interface.EnabledXyzAxesCount));

    public int EnabledAxisCountAcrossAllAccelerometers => NvhBoxConfigurations.Where(nvh => nvh.Sensor.IsMicrophone is false)
                                                                                   .Sum(nvh => nvh.Interface.EnabledXyzAxesCount);

    public bool UsesMicrophone
    {
        // True only for exactly one box whose sensor is a microphone; two microphone boxes read as
        // false.
        get => NvhBoxConfigurations.Count is 1 && NvhBoxConfigurations[0].Sensor.IsMicrophone;
        set
        {
            // Assigning false never changes anything, and assigning true when already in
            // microphone mode is ignored.
            if (value is false || UsesMicrophone is not false)
            {
                return;
            }

            // The setup must be assigned first: the setter may rebuild the list, and this setup is
            // not ChangeMode, so the UpdateConfiguration call that follows is not skipped and
            // leaves a single internal microphone box.
            SensorSetup = SensorSetup.NoiseMeasurement;
            UpdateConfiguration([new ModeInterfaceAndSensor(NvhBoxMode.None, Dia.Microphone, Dia.InternalMicrophone)]);
        }
    }

    public bool IsSingleChannelVersion
    {
        get => _isSingleChannelVersion;
        set => _isSingleChannelVersion = value;
    }

    /// <summary>
    /// Any mode other than these two yields null, which makes
    /// UpdateNvhBoxConfigurationsFromRemovedProbes drop that box.
    /// </summary>
    private static VelbebexConnectProbe? GetProbeForNvhBoxMode(NvhBoxMode mode)
    {
        if (mode is NvhBoxMode.VelbebexConnectProbeAcceleration)
        {
            return VelbebexConnectProbe.NvhProbe;
        }

        if (mode is NvhBoxMode.BncAcceleration)
        {
            return VelbebexConnectProbe.BncPlus;
        }

        return null;
    }

    /// <summary>
    /// Inverse of GetProbeForNvhBoxMode; probes outside the two known kinds get no box.
    /// </summary>
    private static NvhBoxMode? GetNvhBoxModeForProbe(VelbebexConnectProbe pcp) => pcp switch
    {
        var x when x == VelbebexConnectProbe.NvhProbe => NvhBoxMode.VelbebexConnectProbeAcceleration,
        var x when x == VelbebexConnectProbe.BncPlus => NvhBoxMode.BncAcceleration,
        _ => null
    };

    /// <summary>
    /// Chooses the sensor setup whose defaults supply the interface and sensor for a newly
    /// connected probe.
    /// </summary>
    private static SensorSetup? GetSensorSetupForProbe(VelbebexConnectProbe pcp) => pcp switch
    {
        var x when x == VelbebexConnectProbe.NvhProbe => SensorSetup.ThreeAxisAccelerationWithThreeAxisRotation,
        var x when x == VelbebexConnectProbe.BncPlus => SensorSetup.VehicleOneAndTwo,
        _ => null
    };

    private ModeInterfaceAndSensor GetDefaultInterfaceAndSensorForSensorSetup(SensorSetup mode)
    {
        return _getChannelConfigurationFunction().ConfigurationBehaviour.SensorInterfaceManager.GetDefaultInterfaceAndSensorForSensorSetupMode(mode);
    }

    /// <summary>
    /// Works on a copy of the list, so the presence check below reads the list as it was before
    /// this call, and several probes of one mode in the same collection each get their own box.
    /// </summary>
    private bool UpdateNvhBoxConfigurationsFromConnectedProbes(IReadOnlyCollection<IDeviceProbeStatus> connectedProbes)
    {
        var newNvhBoxConfiguration = _nvhBoxConfigurations.ToList();

        var anyChanges = false;
        foreach (var probeStatus in connectedProbes)
        {
            // Skips null statuses, unnamed probes, unknown probe kinds and modes that already have
            // a box; the final pattern always matches and only captures the defaults.
            if (probeStatus is not null
                && probeStatus.ProbeName is not null
                && GetNvhBoxModeForProbe(probeStatus.ProbeName.Value) is { } probeMode
                && NvhBoxConfigurations.Any(nb => nb.NvhBoxMode == probeMode) is false
                && GetSensorSetupForProbe(probeStatus.ProbeName.Value) is { } probeSensorSetup
                && GetDefaultInterfaceAndSensorForSensorSetup(probeSensorSetup) is var boxParameters)
            {
                // Add an NVH box configuration for the probe, as long as none exists for its mode
                var nvhConfig = ModeInterfaceAndSensorToNvhBoxConfiguration(boxParameters, (ScopeChannelIndex)probeStatus.Channel);
                nvhConfig.NotifySensorChanged += OnNvhBoxConfigurationSensorChanged;
                newNvhBoxConfiguration.Add(nvhConfig);
                anyChanges = true;
            }
        }

        if (anyChanges)
        {
            // OrderBy is stable and puts boxes without a physical channel first: channels 2, none,
            // 0 become none, 0, 2.
            var newList = newNvhBoxConfiguration.OrderBy(n => n.PhysicalChannelIndex.HasValue ? (int)n.PhysicalChannelIndex.Value : -1).ToList();
            _nvhBoxConfigurations.Clear();
            _nvhBoxConfigurations.AddRange(newList);
        }

        return anyChanges;
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries not yet visited.
    /// </summary>
    private bool UpdateNvhBoxConfigurationsFromRemovedProbes(IReadOnlyCollection<IDeviceProbeStatus> connectedProbes)
    {
        var anyChanges = false;
        for (int i = NvhBoxConfigurations.Count - 1; i >= 0; i--)
        {
            bool probeIsConnected;

            var currentNvhBoxMode = GetProbeForNvhBoxMode(NvhBoxConfigurations[i].NvhBoxMode);
            // A box whose mode maps to no probe, or that has no physical channel, counts as
            // disconnected and is removed.
            if (currentNvhBoxMode is not null && NvhBoxConfigurations[i].PhysicalChannelIndex is { } nvhBoxPhysicalChannelIndex)
            {
                // A box survives only if a probe of the same kind sits on the same channel; the
                // same probe moved to another channel does not match.
                probeIsConnected = connectedProbes.FirstOrDefault(cp => cp is not null
                                                                        && cp.ProbeName == currentNvhBoxMode
                                                                        && (ScopeChannelIndex)cp.Channel == nvhBoxPhysicalChannelIndex) is not null;
            }
            else
            {
                probeIsConnected = false;
            }

            if (probeIsConnected is false)
            {
                _nvhBoxConfigurations.RemoveAt(i);
                anyChanges = true;
            }
        }

        return anyChanges;
    }

    /// <summary>
    /// Applies the manager's default list through UpdateConfiguration, which does nothing if that
    /// list is empty or the setup is ChangeMode.
    /// </summary>
    public void Configure()
    {
        var push = _getChannelConfigurationFunction().ConfigurationBehaviour.SensorInterfaceManager.GetDefaultInterfaceAndSensorList(0);
        UpdateConfiguration(push);
    }

    /// <summary>
    /// A different default setup is applied through the SensorSetup setter, whose rebuild replaces
    /// Configure; the early return avoids building twice.
    /// </summary>
    public void SetDefaultConfiguration()
    {
        var defaultSetup = _oemFeatures.DefaultSensorSetup;
        if (SensorSetup != defaultSetup)
        {
            SensorSetup = defaultSetup;
            return;
        }

        Configure();
    }

    /// <summary>
    /// Each box is subscribed to sensor changes before the list is handed back, so the caller need
    /// not do it.
    /// </summary>
    public List<NvhBoxConfiguration> CreateNvhBoxConfigurations(List<ModeInterfaceAndSensor> initialNvhBoxStates)
    {
        var nvhBoxConfigurations = new List<NvhBoxConfiguration>();
        foreach (var nvhBoxState in initialNvhBoxStates)
        {
            var nvhBoxConfiguration = ModeInterfaceAndSensorToNvhBoxConfiguration(nvhBoxState);
            nvhBoxConfiguration.NotifySensorChanged += OnNvhBoxConfigurationSensorChanged;
            nvhBoxConfigurations.Add(nvhBoxConfiguration);
        }

        return nvhBoxConfigurations;
    }

    /// <summary>
    /// Picks the sensor and interface by name from those available for the mode, computes the OEM
    /// calibration value, filters voltage ranges by sensor, calibration and advanced mode, and
    /// starts the box on the default range; the result is not subscribed to sensor changes.
    /// </summary>
    public NvhBoxConfiguration ModeInterfaceAndSensorToNvhBoxConfiguration(ModeInterfaceAndSensor configuration, ScopeChannelIndex? channelIndex = null)
    {
        var channelConfigurationBehaviour = _getChannelConfigurationFunction().ConfigurationBehaviour;
        var converter = channelConfigurationBehaviour.Converter;
        var sensorInterfaceManager = channelConfigurationBehaviour.SensorInterfaceManager;
        var availableSensors = sensorInterfaceManager.GetAvailableSensors(configuration.NvhBoxMode, false);
        var availableInterfaces = sensorInterfaceManager.GetAvailableInterfaces(configuration.NvhBoxMode);
        var sensorInput = SensorInput.CreateSensorInput(availableSensors, configuration.SensorName);
        // The axes creator receives the mode and the current converter, which may be null.
        var @interface = Axes.Interface.CreateInterface(availableInterfaces, configuration.InterfaceName, sensorInput, new AxesCreator(configuration.NvhBoxMode, converter));
        var calibrationCalculation = _oemFeatures.CalibrationCalculation;
        var calibrationValue = calibrationCalculation.GetCalibrationValue(@interface, sensorInput);
        var voltageRangesSource = new VoltageRangesSource(GetAvailableVoltageRanges(), _useAdvancedModes, sensorInput, calibrationValue, _oemFeatures);
        var availableVoltageRanges = voltageRangesSource.GetVoltageRanges();
        var defaultVoltageRange = VoltageRange.GetDefaultVoltageRange(availableVoltageRanges);
        return new NvhBoxConfiguration(calibrationCalculation, configuration.NvhBoxMode, @interface, sensorInput, defaultVoltageRange, _oemFeatures, converter, channelIndex);
    }

    public NvhBoxConfiguration? GetFirstConfiguration() => NvhBoxConfigurations.FirstOrDefault();

    public SensorInput? GetFirstSensor()
    {
        var boxConfigs = NvhBoxConfigurations.Count > 0 ? NvhBoxConfigurations[0] : null;
        if (boxConfigs is null)
        {
            return null;
        }

        return boxConfigs.Sensor;
    }

    /// <summary>
    /// Returns true for any count inside the supported range, even when nothing changes, and false
    /// otherwise without touching the list; the range runs from 1 to the device's maximum channel
    /// count.
    /// </summary>
    public bool UpdateNvhBoxConfigurationsToHaveOneItemPerInterface(int numberOfInterfaces)
    {
        var channelBehaviour = _getChannelConfigurationFunction().ConfigurationBehaviour;
        var supportedInterfaces = new NumericRange<int>(1, channelBehaviour.MaxChannelBehaviour.GetMaximumNumberOfAvailableChannels());

        if (numberOfInterfaces == NvhBoxConfigurations.Count || supportedInterfaces.Contains(numberOfInterfaces) is false)
        {
            return supportedInterfaces.Contains(numberOfInterfaces);
        }

        // With a current count of 2: a request for 3 adds one default box, and a request for 1
        // removes the last box.
        var channelsToAdd = numberOfInterfaces - NvhBoxConfigurations.Count;
        if (channelsToAdd > 0)
        {
            var push = channelBehaviour.SensorInterfaceManager.GetDefaultInterfaceAndSensorList(channelsToAdd);
            var conf = CreateNvhBoxConfigurations(push);
            _nvhBoxConfigurations.AddRange(conf);
        }
        else
        {
            // Runs once per surplus box and always removes from the end: going from 4 to 2 gives
            // -2, so i takes 0 and -1 and two boxes go.
            for (int i = 0; i > channelsToAdd; i--)
            {
                _nvhBoxConfigurations.RemoveAt(_nvhBoxConfigurations.Count - 1);
            }
        }

        NotifyConfigurationChanged();
        return true;
    }

    /// <summary>
    /// Sets the configuration to have one channel per inserted BNC+, or NVH probe index
    /// </summary>
    public bool UpdateNvhBoxConfigurationsToHaveOneItemPerInsertedBncPlusDevice(IReadOnlyCollection<IDeviceProbeStatus> connectedProbes)
    {
        // Removal must come first: for a probe moved from channel 1 to 2, it drops the channel-1
        // box so the add step finds no box for that mode and creates one on channel 2. In the
        // opposite order the old box would block the add and then be removed, leaving none. Both
        // results are stored before combining, so each step always runs.
        var neededUpdate1 = UpdateNvhBoxConfigurationsFromRemovedProbes(connectedProbes);
        var neededUpdate2 = UpdateNvhBoxConfigurationsFromConnectedProbes(connectedProbes);
        var anyChanges = neededUpdate1 || neededUpdate2;

        if (anyChanges)
        {
            NotifyConfigurationChanged();
        }

        return anyChanges;
    }

    public int GetNumberOfAvailableChannels()
    {
        return _getChannelConfigurationFunction().ConfigurationBehaviour.MaxChannelBehaviour.GetMaximumNumberOfAvailableChannels();
    }

    /// <summary>
    /// Updates the configuration using the specified NVH boxes.
    /// Should not be used to change between OEMs or sensor setups, we should use SensorSetup instead!
    /// This should only be used to change between modes in the same OEM.
    /// </summary>
    /// <param name="nvhBoxes">The NVH boxes.</param>
    public void UpdateConfiguration(List<ModeInterfaceAndSensor> nvhBoxes)
    {
        // An empty list leaves the configuration unchanged.
        if (nvhBoxes.Count > 0)
        {
            var nvhBoxConfigs = CreateNvhBoxConfigurations(nvhBoxes);

            // In ChangeMode the new boxes are built and subscribed but then discarded.
            if (SensorSetup is not SensorSetup.ChangeMode)
            {
                SetConfiguration(nvhBoxConfigs);
            }
        }
    }

    public void SaveAsXml(XmlWriter writer)
    {
        // Nothing is written for an empty list, not even SensorSetup, so loading such data falls
        // back to the OEM default setup.
        if (NvhBoxConfigurations.Count is 0)
        {
            return;
        }

        XmlDocumentTools.WriteElement(writer, "SensorSetup", (int)SensorSetup);

        foreach (var nvhBoxConfiguration in NvhBoxConfigurations)
        {
            nvhBoxConfiguration.SaveAsXml(writer);
        }
    }

    public void LoadFromXml(XmlNode node, LoadedXmlFileSource loadedXmlFileSource, LegacyVoltageRangeSupportBase legacyVoltageRangeSupport)
    {
        var sensorSetup = _oemFeatures.DefaultSensorSetup;
        // A missing element or a value that is not a defined SensorSetup leaves the OEM default in
        // place.
        var sensorSetupValue = XmlDocumentTools.ReadElement<int>(node, "SensorSetup", (int)sensorSetup);

        if (EnumTools.CastsToValidEnumValue<SensorSetup>(sensorSetupValue))
        {
            sensorSetup = (SensorSetup)sensorSetupValue;
        }

        // Detaching the callback means the rebuild the SensorSetup setter may trigger raises no
        // change notification.
        var conf = _configurationUpdated;
        _configurationUpdated = null;

        // Raised only for the legacy noise setup read from a file, before the setup is applied,
        // and only for the concrete OemFeatures type.
        var microphoneLegacyFix = sensorSetup is SensorSetup.NoiseMeasurementLegacy && loadedXmlFileSource is LoadedXmlFileSource.File;

        if (microphoneLegacyFix)
        {
            if (_oemFeatures is OemFeatures)
            {
                SensorListRequiresInitialization?.Invoke(this, EventArgs.Empty);
            }
        }

        SensorSetup = sensorSetup;

        // Restored before SetConfiguration so the final list change does notify.
        _configurationUpdated = conf;

        // Supplies a device object to query the supported interfaces; the using declaration
        // disposes it when the method returns.
        using var mock4000A = new Mock4000A(4, default);
        var sensorInterfaceLibrary = SensorInterface.GetSupportedInterfaces(NvhBoxMode.None, mock4000A);

        var converter = _getChannelConfigurationFunction().ConfigurationBehaviour;
        var voltageRanges = GetAvailableVoltageRanges();

        var sensorList = SensorInterface.GetSupportedSensors();
        var nvhBoxConfigurations = NvhBoxConfiguration.CreateConfigurations(sensorSetup, node, sensorInterfaceLibrary, sensorList, voltageRanges, _useAdvancedModes, loadedXmlFileSource, _oemFeatures, legacyVoltageRangeSupport, converter.Converter);

        // Runs even for an empty result, clearing the list, and the default configuration then
        // takes over below.
        SetConfiguration(nvhBoxConfigurations);
        if (nvhBoxConfigurations.Count > 0)
        {
            // Subscriptions are added only after the list is set and only for a non-empty result.
            nvhBoxConfigurations.ForEach(nvhbc => nvhbc.NotifySensorChanged += OnNvhBoxConfigurationSensorChanged);
            return;
        }

        SetDefaultConfiguration();
    }

    /// <summary>
    /// All three must hold: a physical tach input, more channels in use than the device offers, and
    /// no separate tach channel. For example, 5 channels in use on a 4-channel device without a
    /// separate tach channel requires a change.
    /// </summary>
    public bool TachChangeRequired(int numberOfChannelsInUse)
    {
        bool tachChangeRequired = _getChannelConfigurationFunction().ConfigurationBehaviour.TachInputType is TachInputType.Physical
                                    && numberOfChannelsInUse > GetNumberOfAvailableChannels()
                                    && CurrentDeviceHasSeparateTachChannel() is false;

        return tachChangeRequired;
    }

    /// <summary>
    /// Sets the default calibration values for all sensors involved.
    /// </summary>
    public void SetDefaultCalibrationValues()
    {
        // Applied to each box in the list, so an empty list sets nothing.
        _nvhBoxConfigurations.ForEach(nb => nb.SetDefaultCalibrationValues());
    }
    public void ClearCalibrationValues() => _nvhBoxConfigurations.ForEach(nb => nb.ClearCalibratedValue());
    public void ClearFileCalibrationValues() => _nvhBoxConfigurations.ForEach(nb => nb.ClearLoadedFileValue());

    /// <summary>
    /// Sets the calibration value for all sensors involved.
    /// </summary>
    /// <param name="d">The calibration value d.</param>
    public void SetCalibratedValue(double d)
    {
        // Every box gets the same value.
        _nvhBoxConfigurations.ForEach(nb => nb.SetCalibratedValue(d));
    }

    public void UpdateAdvancedMode(object? sender, MelnoZa.Common.Settings.SettingChangedEventArgs args)
    {
        // Other settings are ignored; the new value affects only boxes built after this point.
        if (args.SettingName == "AdvancedMode")
        {
            _useAdvancedModes = (bool)((QuavoRix.EventTypes.ValueChangedEventArgs<object>)args).NewValue;
        }
    }

    /// <summary>
    /// Gets the available voltage ranges.
    /// </summary>
    public NumericRange<double>[] GetAvailableVoltageRanges()
    {
        var ranges = new List<NumericRange<double>>();
        var converter = _getChannelConfigurationFunction();

        // Without a converter the result is empty; otherwise it holds the ranges of the
        // converter's first channel only.
        if (converter.ConfigurationBehaviour.Converter is not null)
        {
            var channel = converter.ConfigurationBehaviour.Converter.Channels()[0];
            ranges.AddRange(channel.AvailableRanges.Select(rd => new NumericRange<double>(rd.Low, rd.High)));
        }

        return [.. ranges];
    }

    public override bool Equals(object? obj)
    {
        // Equal when the setups match and the boxes are equal pairwise, in the same order.
        return obj is NvhHardwareConfiguration hardwareConfiguration
               && (hardwareConfiguration.SensorSetup == SensorSetup)
               && (hardwareConfiguration.NvhBoxConfigurations.SequenceEqual(NvhBoxConfigurations));
    }

    public override int GetHashCode() => HashCode.Combine(NvhBoxConfigurations, SensorSetup);

    private void NotifyConfigurationChanged()
    {
        _configurationUpdated?.Invoke();
    }

    private void OnNvhBoxConfigurationSensorChanged(NvhBoxConfiguration nvhBoxConfiguration, SensorInput newSensorInput)
    {
        // Located by Equals, so the first equal box gives the index, and a box no longer in the
        // list reports -1.
        var nvhBoxConfigurationIndex = _nvhBoxConfigurations.FindIndex(nb => nb.Equals(nvhBoxConfiguration));
        NvhBoxConfigurationSensorChanged?.Invoke(nvhBoxConfigurationIndex, newSensorInput);
    }

    private void SetConfiguration(IEnumerable<NvhBoxConfiguration> nvhBoxConfigurations)
    {
        // Replaces the contents in place, which the NvhBoxConfigurations view relies on, then
        // notifies once.
        _nvhBoxConfigurations.Clear();
        _nvhBoxConfigurations.AddRange(nvhBoxConfigurations);
        NotifyConfigurationChanged();
    }

    private bool CurrentDeviceHasSeparateTachChannel() => _getChannelConfigurationFunction().ConfigurationBehaviour.MaxChannelBehaviour.IsTachChannelSeparate;
}
