using AtfxTools;
using AtfxTools.RepeatingValues;
using AtfxTools.WriterInput;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Settings.HardwareConfiguration;
using NoiseVibrationHarshness.Tach;
using Velbebex.Automotive;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Numerics;
using TorleLia.BrivaVik.Core.Units;
using BrivaVik;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using AtfxEnums = AtfxTools.AtfxEnums;

namespace NoiseVibrationHarshness.AtfxExport;

public static class AtfxNvhDataConsolidator
{
    public static NvhData GetNvhData(IServiceProvider serviceProvider, Vehicle vehicle, string tachControllerName, CancellationToken cancellationToken)
    {
        UnitInfo speedUnitInfo = GetSpeedUnitInfo();
        InterfaceManager interfaceManager = serviceProvider.GetRequiredService<InterfaceManager>();
        VibrationSettings vibrationSettings = serviceProvider.GetRequiredService<VibrationSettings>();

        CustomerDetails customerDetails = new CustomerDetails(
            string.Empty,
            string.Empty,
            string.Empty);

        SampleTimeInformation sampleTimeInformation = GetNvhSampleTimeInformation(interfaceManager, vibrationSettings);

        RecordedDataSet vibA3 = GetVibA3RecordedDataSet(sampleTimeInformation);
        cancellationToken.ThrowIfCancellationRequested();

        RecordedDataSet[] vibrationSignals =
        [
            ..GetProcessedVibrationSignals(
                interfaceManager, 
                vibrationSettings)
        ];

        RecordedDataSet[] pidSignals = GetObdiiRecordedChannels(interfaceManager, sampleTimeInformation);
        cancellationToken.ThrowIfCancellationRequested();

        RecordedDataSet rpm = GetRpmRecordedDataSet(interfaceManager, sampleTimeInformation);
        cancellationToken.ThrowIfCancellationRequested();

        RecordedDataSet speed = GetObdiiValueRecordedDataSetFromSignalHistory(interfaceManager, sampleTimeInformation);
        cancellationToken.ThrowIfCancellationRequested();

        RecordedDataSet gear = GetObdiiGearRecordedDataSetFromSignalHistory(interfaceManager, sampleTimeInformation);
        cancellationToken.ThrowIfCancellationRequested();

        // Order of the exported signals: the time axis first, then vibration channels, captured
        // PIDs, rpm, road speed and gear.
        List<RecordedDataSet> signals =
        [
            vibA3,
            ..vibrationSignals,
            .. pidSignals,
            rpm,
            speed,
            gear
        ];
        return new NvhData(
            customerDetails,
            string.Empty,
            vehicle,
            string.Empty,
            signals,
            GetLegacyATFXInputType(vibrationSettings.TachInputType),
            vibrationSettings.TachInputType.UsesVehicleCommunicationInterface() ? tachControllerName : string.Empty,
            speedUnitInfo,
            new UnitInfo(AtfxScalarValuesAttribute.RpmUnitsSymbol, 1, 0),
            new UnitInfo(AtfxScalarValuesAttribute.KelvinSymbol, 1, 0),
            new UnitInfo(AtfxScalarValuesAttribute.FahrenheitSymbol, 1, 0),
            new UnitInfo(AtfxScalarValuesAttribute.PascalsSymbol, 1, 0),
            new UnitInfo(AtfxScalarValuesAttribute.PasSymbol, 1, 0));
    }

    /// <summary>
    /// Converts a set of events with strongly timed t values, or sparse set of values, to a series with evenly
    /// spaced t values as defined by <paramref name="sampleTimeInformation"/> by taking the most recent value.
    /// </summary>
    public static RepeatingValuesEnumerable<T> ConvertSparseValuesToContinuousValues<T>(
        IEnumerable<TimestampedValue<T>> sparseValues,
        SampleTimeInformation sampleTimeInformation,
        T initialValue)
    {
        RepeatingValuesEnumerable<T> output = new RepeatingValuesEnumerable<T>();

        // Sorting lets the single forward pass below carry the most recent value. Input order does
        // not matter.
        var sortedSparseValues = sparseValues.OrderBy(a => a.TimeInSeconds);

        T currentValue = initialValue;
        using var sparseValuesEnumerator = sortedSparseValues.GetEnumerator();
        while (sparseValuesEnumerator.MoveNext())
        {
            var nextSparseValue = sparseValuesEnumerator.Current;
            if (nextSparseValue.TimeInSeconds < sampleTimeInformation.TimeOfFirstSampleInSeconds)
            {
                // This sparse value is from before the first captured sample - only remember it as the current value
                currentValue = nextSparseValue.Value;
                continue;
            }

            // Values at or after the first sample are placed by rounding their time to a sample
            // index, so two values that round to the same index leave only the later one there.
            int lastOutputSampleIndex = sampleTimeInformation.GetRoundedSampleIndexForTime(nextSparseValue.TimeInSeconds);
            // Pads with the value in force before this event up to and including the target index.
            // The next line then overwrites that last slot. For example, if the event maps to
            // index 3 on an empty output, indices 0 to 2 get the old value and index 3 gets the
            // new one.
            while (lastOutputSampleIndex >= output.Count)
            {
                // Pad the output values up until the index (loop)
                output.Add(currentValue);
            }

            // We're up to the time the new sparse value is representative of - add it to the output and update the CurrentValue
            output.ReplaceLastValue(nextSparseValue.Value);
            currentValue = nextSparseValue.Value;
        }

        // Pad the output values up until the end of the captured values (so they all match up length)
        while (output.Count < sampleTimeInformation.LargestSampleBufferLength)
        {
            output.Add(currentValue);
        }

        return output;
    }

    private static UnitInfo GetSpeedUnitInfo()
    {
        Unit mass = (Unit)Velbebex.SimpleIoC.Current.Resolve<ICommonOptions>().Option(MelnoZa.Common.Options.OptionConstants.MeasuredValues.RoadSpeedUnit)
            .Value;
        UnitBase? massUnitBase = mass?.Base;

        // Anything other than an mph unit base, including a missing option value, exports as km/h.
        return massUnitBase == RoadSpeedUnits.Mph
            ? new UnitInfo(AtfxScalarValuesAttribute.MphSymbol, 1, 0)
            : new UnitInfo(AtfxScalarValuesAttribute.KmhSymbol, 1, 0);
    }

    private static AtfxEnums.AtfxTachInputType GetLegacyATFXInputType(TachInputType tach)
    {
        return tach switch
        {
            TachInputType.OBDScan => AtfxEnums.AtfxTachInputType.STRONIC_FMergeOBD,
            TachInputType.ElectricVehicleViaObd => AtfxEnums.AtfxTachInputType.STRONIC_FMergeObdElectricVehicleTach,
            TachInputType.Square => AtfxEnums.AtfxTachInputType.STRONIC_FMergeDTron,
            TachInputType.Static => AtfxEnums.AtfxTachInputType.STRONIC_TwoHardCodedRpmValues,
            _ => throw new ArgumentOutOfRangeException(nameof(tach), tach, null)
        };
    }

    private static SampleTimeInformation GetNvhSampleTimeInformation(InterfaceManager interfaceManager,
        VibrationSettings settings)
    {
        // Some recorded channels might differ in length, so we lock onto the signal with the most recorded
        // data to make it easy to pad the other buffers.

        var validVibrationChannelIndexes = settings.ChannelsConfiguration.ConfigurationBehaviour
            .GetValidVibrationChannels(AlwaysValidChannelValidator.Instance);

        ScopeChannelIndex[] validVibrationScopeChannelIndexes = [.. validVibrationChannelIndexes.Select(settings.ChannelsConfiguration.GetChannelIndexFromChannelNumber)];
        SignalHistory signalHistory = interfaceManager.SignalHistory;

        // a channel nothing was recorded on holds no signal (a recording from an audio file fills channel B only)
        var firstNvhSignal = validVibrationScopeChannelIndexes.Select(i => signalHistory.Signals[(int)i] as SignalS).FirstOrDefault(s => s != null);

        // With no signal, or an empty one, timing falls back to a start of 0 s. With fewer than
        // two samples, the spacing falls back to 1 / SampleRate; at 1000 Hz the second sample is
        // 0.001 s after the first.
        double timeOfFirstSampleInSeconds = firstNvhSignal?.Data.Length > 0
            ? firstNvhSignal.ConvertX(0)
            : 0;
        double timeOfSecondSampleInSeconds = firstNvhSignal?.Data.Length > 1
            ? firstNvhSignal.ConvertX(1)
            : timeOfFirstSampleInSeconds + (1.0 / signalHistory.SampleRate);
        int largestSampleBufferLength = 0;

        // The length used for padding is the longest valid channel, and a missing signal counts as
        // 0. Both index arrays come from the same sequence, so they have the same length.
        for (int i = 0; i < validVibrationChannelIndexes.Count; i++)
        {
            var nvhSignal = signalHistory.Signals[(int)validVibrationScopeChannelIndexes[i]] as SignalS;
            largestSampleBufferLength = Math.Max(largestSampleBufferLength, nvhSignal?.Data.Length ?? 0);
        }

        return new SampleTimeInformation(timeOfFirstSampleInSeconds, timeOfSecondSampleInSeconds, largestSampleBufferLength);
    }

    private static RecordedDataSet GetVibA3RecordedDataSet(SampleTimeInformation sampleTimeInformation)
    {
        IEnumerable<double> timeValues = null!;
        // No explicit time values are passed. The time axis is described only by the first sample
        // time and the sample spacing shared by all channels.
        ComponentData<double> componentData = ComponentData.Create(AtfxScalarValuesAttribute.TimeId, timeValues, true,
            timeOfFirstSampleInSeconds: sampleTimeInformation.TimeOfFirstSampleInSeconds,
            timeBetweenSamplesInSeconds: sampleTimeInformation.TimeBetweenSamplesInSeconds
        );

        List<IComponentData> dataSet = new List<IComponentData>(1);
        // Sizes the list to exactly one slot, so the single component can be written through the
        // span without a separate Add.
        CollectionsMarshal.SetCount(dataSet, 1);
        Span<IComponentData> dataSetSpan = CollectionsMarshal.AsSpan(dataSet);

        dataSetSpan[0] = componentData;

        return new RecordedDataSet(
            dataSet,
            AtfxScalarValuesAttribute.TimeId,
            AtfxScalarValuesAttribute.TimeDescription,
            AtfxEnums.UnitType.SecondTime,
            null,
            null,
            null,
            null,
            null,
            null,
            true,
            AtfxEnums.AxisType.XAxis);
    }

    private static RecordedDataSet GetRpmRecordedDataSet(InterfaceManager interfaceManager,
        SampleTimeInformation sampleTimeInformation)
    {
        PointD[] rpmData = interfaceManager.SignalHistory.RpmSignal.Data;
        // Empty points are dropped before resampling. Before the first reading, rpm is exported as
        // 0.
        IEnumerable<TimestampedValue<double>> timestampedValues = rpmData.Where(a => a.IsNotEmpty)
            .Select(a => new TimestampedValue<double>(a.X, a.Y));
        var rpmSpeedValues = ConvertSparseValuesToContinuousValues(timestampedValues.ToArray(), sampleTimeInformation, 0);

        ComponentData<double> componentData = ComponentData.Create(AtfxScalarValuesAttribute.RpmId, rpmSpeedValues, false, 159,
            AtfxScalarValuesAttribute.RpmCustomDescription, AtfxScalarValuesAttribute.RpmCustomFormula, null
        );

        List<IComponentData> dataSet = new List<IComponentData>(1);
        CollectionsMarshal.SetCount(dataSet, 1);
        Span<IComponentData> dataSetSpan = CollectionsMarshal.AsSpan(dataSet);

        dataSetSpan[0] = componentData;

        return new RecordedDataSet(
            dataSet,
            AtfxScalarValuesAttribute.RpmId,
            AtfxScalarValuesAttribute.RpmStandardDescription,
            AtfxEnums.UnitType.Rpm);
    }

    private static RecordedDataSet GetObdiiValueRecordedDataSetFromSignalHistory(InterfaceManager interfaceManager,
        SampleTimeInformation sampleTimeInformation)
    {
        PointD[] roadSpeedData = interfaceManager.SignalHistory.RoadSpeedSignal.Data;
        IEnumerable<TimestampedValue<double>> timestampedValues = roadSpeedData.Where(a => a.IsNotEmpty)
            .Select(a => new TimestampedValue<double>(a.X, a.Y));
        // Before the first reading, road speed is exported as 0.
        var roadSpeedValues = ConvertSparseValuesToContinuousValues(timestampedValues.ToArray(), sampleTimeInformation, 0);

        ComponentData<double> componentData = ComponentData.Create(AtfxScalarValuesAttribute.RoadSpeedId, roadSpeedValues, false,
            131, AtfxScalarValuesAttribute.RoadSpeedCustomDescription, AtfxScalarValuesAttribute.RoadSpeedCustomFormula,
            null
        );

        List<IComponentData> dataSet = new List<IComponentData>(1);
        CollectionsMarshal.SetCount(dataSet, 1);
        Span<IComponentData> dataSetSpan = CollectionsMarshal.AsSpan(dataSet);

        dataSetSpan[0] = componentData;

        return new RecordedDataSet(
            dataSet,
            AtfxScalarValuesAttribute.RoadSpeedId,
            AtfxScalarValuesAttribute.RoadSpeedStandardDescription,
            AtfxEnums.UnitType.KilometerPerHour);
    }

    private static RecordedDataSet GetObdiiGearRecordedDataSetFromSignalHistory(InterfaceManager interfaceManager,
        SampleTimeInformation sampleTimeInformation)
    {
        PointD[] gearData = interfaceManager.SignalHistory.GearSignal.Data;
        IEnumerable<TimestampedValue<int>> timestampedValues = gearData.Where(a => a.IsNotEmpty)
            .Select(a => new TimestampedValue<int>(a.X, (int)Math.Truncate(a.Y)));
        var gearValues = ConvertSparseValuesToContinuousValues(timestampedValues.ToArray(), sampleTimeInformation, 0);

        ComponentData<int> componentData = ComponentData.Create(AtfxScalarValuesAttribute.GearId, gearValues, false);

        List<IComponentData> dataSet = new List<IComponentData>(1);
        CollectionsMarshal.SetCount(dataSet, 1);
        Span<IComponentData> dataSetSpan = CollectionsMarshal.AsSpan(dataSet);

        dataSetSpan[0] = componentData;

        return new RecordedDataSet(
            dataSet,
            AtfxScalarValuesAttribute.GearPositionStandardDescription,
            AtfxScalarValuesAttribute.GearPositionStandardDescription,
            AtfxEnums.UnitType.Undefined);
    }

    /// <summary>
    /// Extract the recorded processed vibrations from the signal history and convert them into
    /// discretely timed with the appropriate sample length. This does NOT take a common sample length
    /// for each component and assigns a copy to each - they are kept as <see cref="UngroupedChannelData"/>.
    /// </summary>
    private static UngroupedChannelData[] GetUngroupedProcessedVibrationsArray(InterfaceManager interfaceManager,
        VibrationSettings vibrationSettings)
    {
        var channelsConfiguration = vibrationSettings.ChannelsConfiguration;
        var validVibrationChannelIndexes = channelsConfiguration.ConfigurationBehaviour
            .GetValidVibrationChannels(AlwaysValidChannelValidator.Instance);

        ScopeChannelIndex[] validVibrationScopeChannelIndexes = [.. validVibrationChannelIndexes.Select(a => channelsConfiguration.GetChannelIndexFromChannelTag(ChannelTag.FromInt32((int)a)))];
        SignalHistory signalHistory = interfaceManager.SignalHistory;

        List<UngroupedChannelData> out_componentDataArray = new List<UngroupedChannelData>();
        for (int i = 0; i < validVibrationChannelIndexes.Count; i++)
        {
            ScopeChannelIndex scopeChannelIndex = validVibrationScopeChannelIndexes[i];
            ChannelTagNumber channelTagNumber = validVibrationChannelIndexes[i];

            string name = AtfxScalarValuesAttribute.VibrationChannelRecordedPrefix +
                          ChannelIndexesNamesAndNumbers.GetChannelName(scopeChannelIndex);

            int nvhBoxIndex = channelsConfiguration.ConfigurationBehaviour
                .GetNvhInterfaceBoxIndex(channelTagNumber);
            // A direct cast is used here, unlike the `as` used in GetNvhSampleTimeInformation. A
            // null signal passes and is skipped, but a non-null signal of another type throws.
            // Skipped channels make the result shorter than the valid channel list.
            SignalS signalS = (SignalS)signalHistory.Signals[(int)scopeChannelIndex];
            if (signalS == null)
                continue; // nothing was recorded on this channel
            int sampleLength = signalS.Data.Length;
            var underlyingDoubles = new List<double>(sampleLength);
            var conversionUnits = vibrationSettings.GetConversionUnits(validVibrationScopeChannelIndexes[i], true);
            var nvhBox = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[nvhBoxIndex];
            for (int j = 0; j < sampleLength; j++)
            {
                // Raw samples are scaled to volts first, then converted with the box's sensor kind
                // and calibration value.
                double inVolts = signalS.Data[j] * signalS.ScaleY;
                var value = UnitsConverter.ConvertVoltageToTimeDomainSensorValue(nvhBox.Sensor.IsMicrophone, conversionUnits, inVolts, nvhBox.CalibrationValue);
                underlyingDoubles.Add(value);
            }

            UngroupedChannelData data = new UngroupedChannelData(underlyingDoubles, name, nvhBox, nvhBoxIndex);
            out_componentDataArray.Add(data);
        }
        return [.. out_componentDataArray];
    }

    private static UngroupedChannelData[] GetUngroupedAnalogVibrationsArray(UngroupedChannelData[] input)
    {
        return [.. input.Where(a => a.NvhBoxNvhBoxMode == NvhBoxMode.Analog
                          && a.SensorIsAMicrophone == false)];
    }

    private static UngroupedChannelData[] GetUngroupedFrequencyVibrationsArray(UngroupedChannelData[] input)
    {
        return [.. input.Where(a => (a.NvhBoxNvhBoxMode == NvhBoxMode.Frequency2595
                          || a.NvhBoxNvhBoxMode == NvhBoxMode.Frequency5965)
                          && a.SensorIsAMicrophone == false)];
    }

    private static UngroupedChannelData[] GetUngroupedCanonVibrationsArray(UngroupedChannelData[] input)
    {
        return [.. input.Where(a => (a.NvhBoxNvhBoxMode == NvhBoxMode.Analog
                          || a.NvhBoxNvhBoxMode == NvhBoxMode.Canon)
                          && a.SensorIsAMicrophone)];
    }

    private static RecordedDataSet[] GetProcessedVibrationSignals(
        InterfaceManager interfaceManager,
        VibrationSettings vibrationSettings)
    {
        List<RecordedDataSet> linkedRecordedDataSets = new List<RecordedDataSet>();

        var rawVibrationsArray = GetUngroupedProcessedVibrationsArray(interfaceManager, vibrationSettings);
        // Each channel lands in at most one group. A non-microphone channel in Canon mode, or a
        // microphone in a frequency mode, matches none of the filters and is left out of the
        // export.
        var frequencyProcessedVibrationData = GetUngroupedFrequencyVibrationsArray(rawVibrationsArray);
        var analogProcessedVibrationData = GetUngroupedAnalogVibrationsArray(rawVibrationsArray);
        var canonProcessedVibrationData = GetUngroupedCanonVibrationsArray(rawVibrationsArray);

        UngroupedChannelData[] individualData =
        [
            .. analogProcessedVibrationData,
            .. canonProcessedVibrationData
        ];

        // Frequency mode channels are linked into one recorded data set per NVH box
        foreach (var nvhBoxIndex in frequencyProcessedVibrationData.Select(a => a.NvhBoxIndex).Distinct())
        {
            // Names, sensor, location and orientation of a linked set are taken from the first
            // channel of that box. Only the component data of the other channels is kept.
            var nonUngroupedChannel = frequencyProcessedVibrationData.First(a => a.NvhBoxIndex == nvhBoxIndex);
            var body = frequencyProcessedVibrationData.Where(a => a.NvhBoxIndex == nvhBoxIndex).Select(a => a.ComponentData);
            var recordedDataSet = ConvertToRecordedDataSet(body, nonUngroupedChannel);

            linkedRecordedDataSets.Add(recordedDataSet);
        }

        // Analog and microphone channels each become their own recorded data set, after all the
        // linked frequency sets.
        foreach (UngroupedChannelData signal in individualData)
        {
            RecordedDataSet record = ConvertToRecordedDataSet(signal.ComponentData, signal);
            linkedRecordedDataSets.Add(record);
        }

        return linkedRecordedDataSets.ToArray();
    }

    /// <summary>
    /// Wraps a single component so unlinked channels share the construction path used for linked
    /// frequency sets.
    /// </summary>
    private static RecordedDataSet ConvertToRecordedDataSet(IComponentData componentData, UngroupedChannelData nonUngroupedChannelData)
    {
        return ConvertToRecordedDataSet(new[] { componentData }, nonUngroupedChannelData);
    }

    private static RecordedDataSet ConvertToRecordedDataSet(IEnumerable<IComponentData> componentData, UngroupedChannelData nonUngroupedChannelData)
    {
        return new RecordedDataSet(
            componentData.ToList(),
            nonUngroupedChannelData.QuantityName,
            nonUngroupedChannelData.QuantityDescription,
            nonUngroupedChannelData.UnitType,
            nonUngroupedChannelData.NvhBoxName,
            nonUngroupedChannelData.InterfaceName,
            nonUngroupedChannelData.SensorName,
            nonUngroupedChannelData.NvhBoxNotes,
            nonUngroupedChannelData.Location,
            nonUngroupedChannelData.Orientation
        );
    }

    private static RecordedDataSet[] GetObdiiRecordedChannels(InterfaceManager interfaceManager,
        SampleTimeInformation sampleTimeInformation)
    {
        List<RecordedDataSet> out_recordedDataSets = new List<RecordedDataSet>();

        // Produces one recorded data set per captured PID. Its points are used as they are,
        // without the IsNotEmpty filter applied to rpm, speed and gear.
        foreach (ObdiiCustomPidArray pidArray in interfaceManager.SignalHistory.CapturingPidList)
        {
            ImmutableList<Point<double>> recordedData = pidArray.RecordedPidData;
            var timestampedValues = recordedData.Select(a => new TimestampedValue<double>(a.X, a.Y));
            var signalValues = ConvertSparseValuesToContinuousValues(timestampedValues.ToArray(), sampleTimeInformation, 0);

            ObdiiCustom obdiiCustom = pidArray.ObdiiCustom;

            string name = obdiiCustom.Name;
            int pid = obdiiCustom.Pid;
            // For example, name "Temp" with pid 5 gives "Temp (OBD PID 5)".
            string description = $"{name} (OBD PID {pid})";
            string formula = obdiiCustom.Formula;
            UnitBase units = obdiiCustom.Units;

            ComponentData<double> componentData = ComponentData.Create(name, signalValues, false, pid, description,
                formula, units.Symbol
            );

            List<IComponentData> dataSet = new List<IComponentData>(1);
            CollectionsMarshal.SetCount(dataSet, 1);
            Span<IComponentData> dataSetSpan = CollectionsMarshal.AsSpan(dataSet);

            dataSetSpan[0] = componentData;

            // The PID's unit goes into the component as a symbol only. The ATFX unit type stays
            // Undefined.
            AtfxEnums.UnitType atfxUnitType = AtfxEnums.UnitType.Undefined;

            RecordedDataSet recordedDataSet = new RecordedDataSet(
                dataSet,
                obdiiCustom.Name,
                obdiiCustom.Name,
                atfxUnitType);

            out_recordedDataSets.Add(recordedDataSet);
        }

        return out_recordedDataSets.ToArray();
    }
}
