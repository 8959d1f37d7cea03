/*
 * Presents the tach controller's vehicle communication interface, vehicle-type-selection flag and
 * tach input type as bindable properties for the ECU configuration wizard stage. Each property
 * reads the controller resolved from the service provider at the moment it is read, so no values
 * are cached here. The constructor subscribes to the controller's change events and turns them
 * into property-change notifications. Dispose detaches those handlers; until then, the
 * controller's events keep references to this instance.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Tach;
using Velbebex.VehicleCommunications;

namespace NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;

public sealed class EcuConfigurationStageViewModel : ObservableObject, IDisposable
{
    private readonly IServiceProvider _serviceProvider;
    /// <summary>
    /// Set by the first Dispose call, so that later calls do nothing.
    /// </summary>
    private bool _disposed;

    public EcuConfigurationStageViewModel(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        var controller = serviceProvider.GetRequiredService<ITachController>();
        controller.TachInputChanged += TachInput_Changed;
        controller.VehicleCommunicationInterfaceDescriptorChanged += VehicleCommunicationInterfaceDescriptor_Changed;
        controller.UseVehicleTypeSelectionChanged += UseVehicleTypeSelection_Changed;
    }

    /// <summary>
    /// Null when the controller has no interface descriptor.
    /// </summary>
    public IVehicleCommunicationInterfaceDescriptor? SelectedVci => GetController().VehicleCommunicationInterfaceDescriptor;
    public bool VehicleTypeSelected => GetController().UseVehicleTypeSelection;
    public TachInputType TachometerInputType => GetController().TachometerInputType;
    /// <summary>
    /// A null descriptor makes the comparison false, so this is false whenever no interface is
    /// selected.
    /// </summary>
    public bool DpduInterfaceSelected => GetController().VehicleCommunicationInterfaceDescriptor?.CustomVehicleType == CustomVehicleInterfaceType.ISO22900;

    private ITachController GetController() => _serviceProvider.GetRequiredService<ITachController>();
    private void TachInput_Changed(object? sender, EventArgs e) => OnPropertyChanged(nameof(TachometerInputType));
    /// <summary>
    /// DpduInterfaceSelected is derived from the same descriptor, so both names must be raised or
    /// bindings to it go stale.
    /// </summary>
    private void VehicleCommunicationInterfaceDescriptor_Changed(object? sender, EventArgs e)
    {
        OnPropertyChanged(nameof(SelectedVci));
        OnPropertyChanged(nameof(DpduInterfaceSelected));
    }
    private void UseVehicleTypeSelection_Changed(object? sender, EventArgs e) => OnPropertyChanged(nameof(VehicleTypeSelected));

    public void Dispose()
    {
        if (!_disposed)
        {
            _disposed = true;
            // Unsubscribes from whatever controller the provider returns now, which the handlers
            // reach only if it is the instance subscribed to in the constructor.
            var controller = _serviceProvider.GetRequiredService<ITachController>();
            controller.TachInputChanged -= TachInput_Changed;
            controller.VehicleCommunicationInterfaceDescriptorChanged -= VehicleCommunicationInterfaceDescriptor_Changed;
            controller.UseVehicleTypeSelectionChanged -= UseVehicleTypeSelection_Changed;
        }
    }
}
