/*
 * Source of engine speed and road speed, with the kind of input held in TachometerInputType.
 * Captured values arrive through RoadSpeedCaptured and RpmCaptured. Ten of the eleven settable
 * properties have a changed event named after them. ConnectVci and DisconnectVci open and close
 * the vehicle interface, and VciConnectedState shows the state. SaveXml and LoadFromXml persist
 * the settings. IDisposable lets an owner dispose the controller when done.
 */
using System;
using System.Collections.ObjectModel;

using QuavoRix.EventTypes;
using MelnoZa.Common;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.VehicleCommunications;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Tach;

public interface ITachController : IDisposable
{
    /// <summary>
    /// Both capture events are nullable, so a raiser must allow for having no subscribers.
    /// </summary>
    event EventHandler<ValueCapturedEventArgs<VehicleSpeed>>? RoadSpeedCaptured;

    event EventHandler<ValueCapturedEventArgs<double>>? RpmCaptured;

    event EventHandler? GearChanged;

    event EventHandler? TachInputChanged;

    event EventHandler? VciConnectedStateChanged;

    event EventHandler? VciCommunicationHandlerChanged;

    event EventHandler? StaticRpmChanged;

    event EventHandler? PulsesPerRevolutionChanged;

    event EventHandler? SquareWaveChannelIndexChanged;

    event EventHandler? VehicleCommunicationInterfaceDescriptorChanged;

    event EventHandler? ProtocolChanged;

    event EventHandler? UseVehicleTypeSelectionChanged;

    event EventHandler? VehicleTypeChanged;

    event EventHandler? VehiclePduIdChanged;

    event EventHandler? ApiChanged;

    ObservableCollection<IVehicleCommunicationInterfaceApiDescriptor> VehicleCommunicationInterfaceApiDescriptors { get; }

    ObservableCollection<IVehicleCommunicationInterfaceDescriptor> VehicleCommunicationInterfaceDescriptors { get; }

    string DeviceName { get; }

    VciConnectedState VciConnectedState { get; }

    ScopeChannelIndex SquareWaveChannelIndex { get; }

    RoadSpeedCalculator? RoadSpeedCalculator { get; set; }

    bool UseVehicleTypeSelection { get; set; }

    VehicleType? VehicleType { get; set; }

    Guid? PduVehicleId { get; set; }

    int CurrentGear { get; set; }

    TachInputType TachometerInputType { get; set; }

    VciCommunicationHandler? VciCommunicationHandler { get; }

    double PulsesPerRevolution { get; set; }

    double StaticRpm { get; set; }

    string Protocol { get; set; }

    IVehicleCommunicationInterfaceApiDescriptor? ApiDescriptor { get; set; }

    IVehicleCommunicationInterfaceDescriptor? VehicleCommunicationInterfaceDescriptor { get; set; }

    void ConnectVci();

    void DisconnectVci();

    void SaveXml(System.Xml.XmlWriter writer);

    /// <summary>
    /// LoadFromXml takes an already parsed XmlNode, while SaveXml streams through an XmlWriter.
    /// </summary>
    void LoadFromXml(System.Xml.XmlNode channelOptionsNode);

    void InvalidateSquareWaveChannelIndex();

    void SetRoadSpeedUnits(UnitBase unitBase);

    void Update(Signal optronicSignal);

    void SetRpmToZero();

    void SetRoadSpeedToZero();
}
