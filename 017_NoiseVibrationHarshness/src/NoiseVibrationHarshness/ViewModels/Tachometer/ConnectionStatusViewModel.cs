/*
 * Shows the tachometer's connection state to the UI: engine speed, whether the interface and the
 * vehicle are connected, the interface name and the VIN. The constructor subscribes to the tach
 * controller from the service provider, then runs the handler-changed handler once so the current
 * state appears at once. Each time the controller swaps its communication handler, the
 * subscriptions move to the new handler and the status is refreshed. Dispose detaches these
 * subscriptions once, fetching the controller again rather than keeping it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using QuavoRix.EventTypes;
using Microsoft.Extensions.DependencyInjection;
using Velbebex.Automotive.OBD;
using System;
using System.Diagnostics.CodeAnalysis;
using NoiseVibrationHarshness.Tach;

namespace NoiseVibrationHarshness.ViewModels.Tachometer;

public sealed partial class ConnectionStatusViewModel : ObservableObject, IDisposable
{
	private readonly IServiceProvider serviceProvider;
	/// <summary>
	/// The handler whose events are currently subscribed; it is replaced on each handler change and
	/// cleared by Dispose.
	/// </summary>
	private VciCommunicationHandler? vciCommunicationHandler;
	private string? vehicleIdentificationNumber;
	private bool disposed;

	/// <summary>
	/// Computed on each read and never stored, so tachController_TachInputChanged must raise its
	/// change notification by name.
	/// </summary>
	public bool VciInformationVisible => GetTachController().TachometerInputType == TachInputType.Vci;

	[ObservableProperty]
	public partial double EngineSpeed { get; private set; }

	[ObservableProperty]
	public partial bool VciConnected { get; private set; }

	[ObservableProperty]
	public partial bool VehicleConnected { get; private set; }

	[ObservableProperty]
	public partial bool RunningInWizard { get; set; }

	public string? VehicleIdentificationNumber
	{
		get => vehicleIdentificationNumber;
		private set
		{
			// Empty values are stored as null, so readers see either null or a non-empty VIN.
			if (vehicleIdentificationNumber != value || (string.IsNullOrEmpty(value) && vehicleIdentificationNumber != null))
			{
				vehicleIdentificationNumber = string.IsNullOrEmpty(value) ? null : value;
				base.OnPropertyChanged(nameof(VehicleIdentificationNumber));
			}
		}
	}

	public string? VehicleCommunicationInterfaceName
	{
		get => field;
		private set
		{
			if (field != value || (string.IsNullOrEmpty(value) && field != null))
			{
				field = (string.IsNullOrEmpty(value) ? null : value);
				base.OnPropertyChanged(nameof(VehicleCommunicationInterfaceName));
			}
		}
	}

	public ConnectionStatusViewModel(IServiceProvider serviceProvider)
	{
		this.serviceProvider = serviceProvider;
		ITachController tachController = GetTachController();
		tachController.TachInputChanged += tachController_TachInputChanged;
		tachController.RpmCaptured += tachController_RpmCaptured;
		tachController.VciCommunicationHandlerChanged += tachController_VciCommunicationHandlerChanged;
		// Called directly with the controller as sender to pick up a handler that existed before
		// this subscription; without it the status keeps its defaults until the controller next
		// changes handler.
		tachController_VciCommunicationHandlerChanged(tachController, EventArgs.Empty);
	}

	private ITachController GetTachController()
	{
		return serviceProvider.GetRequiredService<ITachController>();
	}

	public void Dispose()
	{
		// The flag makes a second Dispose do nothing.
		if (!disposed)
		{
			disposed = true;
			if (vciCommunicationHandler != null)
			{
				vciCommunicationHandler.VehicleIdentificationNumberChanged -= VehicleCommunicationHandler_VehicleIdentificationNumberChanged;
				vciCommunicationHandler.VciStateMachineStateChanged -= VehicleCommunicationHandler_VciStateMachineStateChanged;
				vciCommunicationHandler = null;
			}
			ITachController tachController = GetTachController();
			tachController.RpmCaptured -= tachController_RpmCaptured;
			tachController.TachInputChanged -= tachController_TachInputChanged;
			tachController.VciCommunicationHandlerChanged -= tachController_VciCommunicationHandlerChanged;
		}
	}

	private void VehicleCommunicationHandler_VehicleIdentificationNumberChanged(object? sender, EventArgs e)
	{
		VehicleIdentificationNumber = vciCommunicationHandler?.VehicleIdentificationNumber;
	}

	private void tachController_VciCommunicationHandlerChanged(object? sender, EventArgs e)
	{
		// Acts only when the sender is an ITachController, which the constructor's direct call
		// satisfies.
		if (sender is ITachController tachController)
		{
			// Detach from the old handler first so its later events no longer update this view
			// model.
			if (vciCommunicationHandler != null)
			{
				vciCommunicationHandler.VciStateMachineStateChanged -= VehicleCommunicationHandler_VciStateMachineStateChanged;
				vciCommunicationHandler.VehicleIdentificationNumberChanged -= VehicleCommunicationHandler_VehicleIdentificationNumberChanged;
			}
			vciCommunicationHandler = tachController.VciCommunicationHandler;
			UpdateConnectionStatus(vciCommunicationHandler);
			if (vciCommunicationHandler != null)
			{
				// UpdateConnectionStatus has already set and announced the VIN, so this assignment
				// to the field raises no further notification.
				vehicleIdentificationNumber = vciCommunicationHandler.VehicleIdentificationNumber;
				vciCommunicationHandler.VciStateMachineStateChanged += VehicleCommunicationHandler_VciStateMachineStateChanged;
				vciCommunicationHandler.VehicleIdentificationNumberChanged += VehicleCommunicationHandler_VehicleIdentificationNumberChanged;
			}
			else
			{
				VehicleIdentificationNumber = null;
			}
		}
	}

	private void tachController_TachInputChanged(object? sender, EventArgs e)
	{
		base.OnPropertyChanged("VciInformationVisible");
	}

	private void tachController_RpmCaptured(object? sender, ValueCapturedEventArgs<double> e)
	{
		// Each captured reading replaces the previous value; the generated setter notifies only
		// when the value differs.
		EngineSpeed = e.Data;
	}

	private void VehicleCommunicationHandler_VciStateMachineStateChanged(object? sender, EventArgs e)
	{
		// Uses the event's sender rather than the field, so the status reflects the handler that
		// raised the event.
		if (sender is VciCommunicationHandler vciCommunicationHandler)
		{
			UpdateConnectionStatus(vciCommunicationHandler);
		}
	}

	/// <summary>Shows what the handler is connected to: the interface, the vehicle and its VIN (nothing without a handler).</summary>
	private void UpdateConnectionStatus(VciCommunicationHandler? handler)
	{
		// A null handler gives false, false, null and null, clearing everything shown.
		VciConnected = handler?.IsVciConnected() ?? false;
		VehicleConnected = handler?.IsVehicleConnected() ?? false;
		VehicleCommunicationInterfaceName = handler?.VciName;
		VehicleIdentificationNumber = handler?.VehicleIdentificationNumber;
	}
}
