/*
 * View model that keeps a vehicle communication interface (VCI) selection in sync with the tach
 * controller for the ECU data settings: API, interface descriptor, and either a protocol or a
 * vehicle type or PDU vehicle. The sync runs both ways. The generated On…Changed hooks push each
 * property change into the controller, and controller events pull its values back into the
 * properties. Because the observable setters skip equal values, the echo from a write-back stops
 * after one round. Collection handlers keep the selected interface and protocol valid as their
 * lists change. The constructor subscribes to the controller's events and Dispose unsubscribes
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;
using Velbebex.Automotive;
using Velbebex.Automotive.VehicleCommunicationInterface;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Collections.Generic;
using Velbebex.Common;
using Velbebex.VehicleCommunications;
using Velbebex.VehicleCommunications.Iso22900.Files;
using VehiclePduDefinitionsFile = Velbebex.VehicleCommunications.Iso22900.Files.VehiclePduDefinitionsFile;
using Velbebex.VehicleCommunications.VciCommon;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Tach;

namespace NoiseVibrationHarshness.ViewModels.Tachometer
{
    public sealed partial class EcuDataConfigurationViewModel : ObservableObject, IDisposable
    {
        private readonly IServiceProvider serviceProvider;
        private readonly IOemFeatures oemFeatures;
        private bool disposed;

        private readonly ReadOnlyObservableCollection<IVehicleCommunicationInterfaceApiDescriptor> apis;
        private readonly ReadOnlyObservableCollection<IVehicleCommunicationInterfaceDescriptor> vehicleCommunicationInterfaceDescriptors;
        private readonly BindingList<string> protocols = new BindingList<string>();
        /// <summary>
        /// Captures the dispatcher of the thread that builds the view model, normally the UI
        /// thread; controller events are marshalled onto it, so replace it through Dispatcher
        /// before events arrive if that thread differs.
        /// </summary>
        private Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        [ObservableProperty, NotifyPropertyChangedFor(nameof(VehicleTypeSelectionVisible), nameof(InterfaceSelectorEnabled))]
        private IVehicleCommunicationInterfaceApiDescriptor? selectedApi;
        /// <summary>
        /// True means the protocol mode; false means the vehicle-type mode, where a vehicle type or
        /// PDU vehicle must be chosen instead of a protocol.
        /// </summary>
        [ObservableProperty, NotifyPropertyChangedFor(nameof(ProtocolSelectorEnabled)), NotifyCanExecuteChangedFor(nameof(ConnectVciCommand))]
        private bool protocolConnectionSelected = true;
        [ObservableProperty, NotifyPropertyChangedFor(nameof(ProtocolSelectorEnabled), nameof(VehicleTypeSelectionVisible))]
        private IVehicleCommunicationInterfaceDescriptor? selectedVehicleCommunicationInterfaceDescriptor;
        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConnectVciCommand))]
        private string? selectedProtocol;
        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConnectVciCommand)), NotifyPropertyChangedFor(nameof(SelectedVehicleName))]
        private VehicleType? selectedVehicleType;
        [ObservableProperty, NotifyCanExecuteChangedFor(nameof(ConnectVciCommand)), NotifyPropertyChangedFor(nameof(SelectedVehicleName))]
        private Vehicle? selectedPduVehicle;
        [ObservableProperty]
        private bool vciSupportsCustomPids;
        [ObservableProperty]
        private bool isVciDisconnected;
        [ObservableProperty]
        private bool runningInWizard;

        public bool CustomPidsVisible
        {
            get
            {
                return RunningInWizard && oemFeatures.AllowCustomObdPids;
            }
        }

        /// <summary>
        /// The vehicle type's name wins over the PDU vehicle's name; with neither selected the
        /// binding gets an empty string, not null.
        /// </summary>
        public string SelectedVehicleName
        {
            get
            {
                return SelectedVehicleType?.Name ?? SelectedPduVehicle?.Name ?? string.Empty;
            }
        }

        public ReadOnlyObservableCollection<IVehicleCommunicationInterfaceApiDescriptor> Apis => apis;
        public ReadOnlyObservableCollection<IVehicleCommunicationInterfaceDescriptor> VehicleCommunicationInterfaceDescriptors => vehicleCommunicationInterfaceDescriptors;
        public BindingList<string> Protocols => protocols;
        public bool ApiSelectorEnabled => Apis.Count > 1;
        public bool InterfaceSelectorEnabled => VehicleCommunicationInterfaceDescriptors.Count > 1;
        /// <summary>
        /// With a single protocol, or in vehicle-type mode, the combo stays disabled because there
        /// is nothing to choose.
        /// </summary>
        public bool ProtocolSelectorEnabled => !ProtocolConnectionSelected && Protocols.Count > 1;

        /// <summary>
        /// Shows vehicle-type selection in two cases. One is a J2534 interface where definitions
        /// exist but none can connect through the selected interface. The other is an ISO22900
        /// interface when no PDU definitions are loaded. &amp;&amp; binds tighter than ||, so each
        /// pair of tests forms one alternative.
        /// </summary>
        public bool VehicleTypeSelectionVisible
        {
            get
            {
                var vehicleTypes = serviceProvider.GetRequiredService<VehicleTypeDefinitions>().VehicleTypesDefinitions;
                return SelectedVehicleCommunicationInterfaceDescriptor is
                    {
                        CustomVehicleType: CustomVehicleInterfaceType.J2534
                    }
                    && vehicleTypes is not null
                    && !vehicleTypes.ContainsVciConnectableVehicle(SelectedVehicleCommunicationInterfaceDescriptor)
                    || SelectedVehicleCommunicationInterfaceDescriptor is { CustomVehicleType: CustomVehicleInterfaceType.ISO22900 }
                    && VehiclePduDefinitionsFile.VehiclePduDefinitionsManager.Current.PduDefinitions is null;
            }
        }

        public Dispatcher Dispatcher { get => dispatcher; set => dispatcher = value; }

        public ITachController TachController => serviceProvider.GetRequiredService<ITachController>();

        /// <summary>
        /// The order matters here. SelectedApi is set before the list handlers are attached. That
        /// selection already picks the first interface and fills Protocols, but
        /// protocols_ListChanged is not yet listening, so the first protocol is selected explicitly
        /// afterwards.
        /// </summary>
        public EcuDataConfigurationViewModel(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            this.oemFeatures = serviceProvider.GetRequiredService<IOemFeatures>();
            ITachController itc = TachController;
            apis = new ReadOnlyObservableCollection<IVehicleCommunicationInterfaceApiDescriptor>(itc.VehicleCommunicationInterfaceApiDescriptors);
            vehicleCommunicationInterfaceDescriptors = new ReadOnlyObservableCollection<IVehicleCommunicationInterfaceDescriptor>(itc.VehicleCommunicationInterfaceDescriptors);
            itc.VciCommunicationHandlerChanged += this.tachController_VciConnectedStateChanged;
            itc.VciConnectedStateChanged += this.tachController_VciConnectedStateChanged;
            itc.VehicleCommunicationInterfaceDescriptorChanged += this.tachController_VehicleCommunicationInterfaceDescriptorChanged;
            itc.ProtocolChanged += this.tachController_ProtocolChanged;
            itc.UseVehicleTypeSelectionChanged += this.tachController_UseVehicleTypeSelectionChanged;
            itc.VehicleTypeChanged += this.tachController_VehicleTypeChanged;
            itc.VehiclePduIdChanged += this.tachController_VehiclePduIdChanged;
            itc.ApiChanged += this.tachController_ApiChanged;
            if (Apis.Count > 0)
                SelectedApi = Apis.First();
            ((System.Collections.Specialized.INotifyCollectionChanged)VehicleCommunicationInterfaceDescriptors).CollectionChanged += this.vehicleCommunicationInterfaceDescriptors_CollectionChanged;
            Protocols.ListChanged += this.protocols_ListChanged;
            // Usually a no-op, since selecting the API has already chosen this same first
            // descriptor, and the generated setter ignores an equal value.
            if (VehicleCommunicationInterfaceDescriptors.Count > 0)
                SelectedVehicleCommunicationInterfaceDescriptor = VehicleCommunicationInterfaceDescriptors.First();
            if (Protocols.Count > 0)
                SelectedProtocol = Protocols.First();
            // Runs last so values already held by the controller override the defaults chosen
            // above.
            UpdateSelectedValuesFromController();
        }

        partial void OnSelectedApiChanged(
            IVehicleCommunicationInterfaceApiDescriptor? value
        )
        {
            // Switching API resets the interface to the first one listed, or to null if the list
            // is empty. That change cascades through
            // OnSelectedVehicleCommunicationInterfaceDescriptorChanged into Protocols.
            TachController.ApiDescriptor = value!;
            SelectedVehicleCommunicationInterfaceDescriptor = VehicleCommunicationInterfaceDescriptors.Count > 0
                ? VehicleCommunicationInterfaceDescriptors.First()
                : null;
        }

        partial void OnProtocolConnectionSelectedChanged(bool value)
        {
            // The controller flag is the inverse: protocol mode means UseVehicleTypeSelection is
            // false.
            TachController.UseVehicleTypeSelection = value == false;
        }

        partial void OnSelectedVehicleCommunicationInterfaceDescriptorChanged(
            IVehicleCommunicationInterfaceDescriptor? value
        )
        {
            // Clearing raises ListChanged, which sets SelectedProtocol to null and the controller
            // protocol to an empty string before new entries arrive.
            Protocols.Clear();
            if (value is null) // interface is null while acquiring
            {
                // do not notify protocol change on this mode
            }
            else if (value is IVehicleCommunicationInterfaceApiDescriptor)
            {
                // Protocols was just cleared and stays empty for this kind of descriptor, so the
                // enabled state is refreshed and protocol mode is forced.
                OnPropertyChanged(nameof(ProtocolSelectorEnabled));
                ProtocolConnectionSelected = true;
            }
            else
            {
                // Every other interface gets the automatic-detection entry first, so it becomes
                // the default selection. For an ELM interface the first of its own protocols
                // becomes the default instead. Example: after the clear, SelectedProtocol is null,
                // so the list handler picks the first entry added.
                if (value is not ElmInterfaceDescriptor)
                    Protocols.AddRange([Resources.EcuDataConfigurationViewModel_AutomaticallyDetected]);
                Protocols.AddRange(value.SelectableProtocols);
            }
            // The controller is updated after Protocols is rebuilt, including to null while the
            // interface is being acquired.
            TachController.VehicleCommunicationInterfaceDescriptor = value;
        }

        partial void OnSelectedProtocolChanged(string? value)
        {
            // The controller receives an empty string rather than null when nothing is selected.
            TachController.Protocol = value ?? string.Empty;
        }

        partial void OnSelectedVehicleTypeChanged(VehicleType? value)
        {
            ITachController? itc = TachController;
            if (itc is not null)
                itc.VehicleType = value;
        }

        partial void OnSelectedPduVehicleChanged(Vehicle? value)
        {
            ITachController? itc = TachController;
            if (itc is null)
                return;
            // Only the Id reaches the controller; the Name is used only for display in
            // SelectedVehicleName.
            Guid? id =  null == value ? null : value.Id;
            itc.PduVehicleId = id;
        }

        /// <summary>
        /// Pairs a PDU vehicle's Guid with its display name.
        /// </summary>
        public record Vehicle(Guid Id, string Name);

        [RelayCommand(CanExecute = nameof(CanExecuteConnectVci))]
        private void ConnectVci()
        {
            Tracer.WriteInfo(Resources.VciConnector_ConnectVci, nameof(EcuDataConfigurationViewModel),
                file: false, tagName: true);
            TachController.ConnectVci();
        }

        /// <summary>
        /// All four conditions must hold. The VCI must be disconnected and an interface chosen. In
        /// protocol mode a protocol is needed; in vehicle-type mode a vehicle type or PDU vehicle
        /// is needed. Example: disconnected, ELM selected, ProtocolConnectionSelected true,
        /// SelectedProtocol null gives false.
        /// </summary>
        bool CanExecuteConnectVci()
        {
            return TachController.VciConnectedState == VciConnectedState.Disconnected &&
                   SelectedVehicleCommunicationInterfaceDescriptor is not null &&
                   (!ProtocolConnectionSelected || SelectedProtocol is not null) &&
                   (ProtocolConnectionSelected || (SelectedVehicleType is not null || SelectedPduVehicle is not null));
        }

        [RelayCommand(CanExecute = nameof(CanExecuteDisconnectVci))]
        private void DisconnectVci()
        {
            Tracer.WriteInfo(Resources.VciConnector_DisconnectVci, nameof(EcuDataConfigurationViewModel),
                file: false, tagName: true);
            TachController.DisconnectVci();
        }

        /// <summary>
        /// Disconnect is allowed while connecting, so a connection attempt can be cancelled.
        /// </summary>
        bool CanExecuteDisconnectVci()
        {
            ITachController itc = TachController;
            return itc.VciConnectedState == VciConnectedState.Connected || itc.VciConnectedState ==
                VciConnectedState.Connecting;
        }

        /// <summary>
        /// Also handles VciCommunicationHandlerChanged. Dispatcher.Invoke runs the work
        /// synchronously on the dispatcher thread, so the raising thread waits until command states
        /// and selections are refreshed.
        /// </summary>
        void tachController_VciConnectedStateChanged(object? sender, EventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                ConnectVciCommand.NotifyCanExecuteChanged();
                DisconnectVciCommand.NotifyCanExecuteChanged();
                this.UpdateSelectedValuesFromController();
            });
        }

        /// <summary>
        /// Keeps SelectedProtocol inside the list. Example: with "A" selected, replacing the list
        /// with "B" and "C" selects "B", and emptying the list selects null.
        /// </summary>
        void protocols_ListChanged(object? sender, ListChangedEventArgs e)
        {
            if (sender is BindingList<string> pl)
            {
                if (pl.Count > 0)
                {
                    // assure that SelectedProtocol is included. If not, select the first one
                    if (SelectedProtocol is null  || !pl.Contains(SelectedProtocol))
                    {
                        // The new value flows through OnSelectedProtocolChanged into the
                        // controller.
                        SelectedProtocol = pl.First();
                    }
                }
                else
                {
                    SelectedProtocol = null;
                }
            }
        }

        /// <summary>
        /// Reacts to the controller's descriptor collection through the read-only wrapper, and
        /// reselects whenever the current descriptor has been removed.
        /// </summary>
        void vehicleCommunicationInterfaceDescriptors_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (VehicleCommunicationInterfaceDescriptors.Count > 0)
            {
                // assure that SelectedVehicleCommunicationInterfaceDescriptor is included on collection. 
                // If not, select the first one
                if (SelectedVehicleCommunicationInterfaceDescriptor is null 
                    || !VehicleCommunicationInterfaceDescriptors.Contains(SelectedVehicleCommunicationInterfaceDescriptor))
                {
                    SelectedVehicleCommunicationInterfaceDescriptor = VehicleCommunicationInterfaceDescriptors.First();
                }
            }
            else
            {
                // Protocols is cleared explicitly here. Setting the descriptor to null skips the
                // protocol rebuild, and if it was already null no change hook runs at all.
                Protocols.Clear();
                SelectedVehicleCommunicationInterfaceDescriptor = null;
            }
        }

        /// <summary>
        /// Only the switch to protocol mode is mirrored. The controller turning vehicle-type
        /// selection on does not change the view.
        /// </summary>
        void tachController_UseVehicleTypeSelectionChanged(object? sender, EventArgs e)
        {
            if (sender is ITachController tc && !tc.UseVehicleTypeSelection)
            {
                ProtocolConnectionSelected = true;
                // It is not necessary to change other values, because it has no effect if
                // ProtocolConnectionSelected is true.
            }
        }

        void tachController_ProtocolChanged(object? sender, EventArgs e)
        {
            // Setting the property writes the same value back to the controller; the equality
            // check stops any further round.
            if (sender is ITachController c)
                SelectedProtocol = c.Protocol;
        }

        /// <summary>
        /// An interface change made on the controller side always returns the view to protocol
        /// mode.
        /// </summary>
        void tachController_VehicleCommunicationInterfaceDescriptorChanged(object? sender, EventArgs e)
        {
            if (sender is ITachController tachController)
            {
                SelectedVehicleCommunicationInterfaceDescriptor = tachController.VehicleCommunicationInterfaceDescriptor;
                ProtocolConnectionSelected = true;
            }
        }

        /// <summary>
        /// A null from the controller clears the selection.
        /// </summary>
        void tachController_VehicleTypeChanged(object? sender, EventArgs e)
        {
            if (sender is ITachController tachController)
                SelectedVehicleType = tachController.VehicleType;
        }

        void tachController_ApiChanged(object? sender, EventArgs e)
        {
            if (sender is ITachController tachController)
            {
                // This goes through OnSelectedApiChanged, which reselects the first interface, and
                // then protocol mode is forced.
                SelectedApi = tachController.ApiDescriptor;
                ProtocolConnectionSelected = true;
            }
        }

        /// <summary>
        /// Only the first call unsubscribes; later calls do nothing. The controller is fetched
        /// again from the service provider for this.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                // unregister event handlers
                ITachController t = TachController;
                t.VciCommunicationHandlerChanged -= this.tachController_VciConnectedStateChanged;
                t.VciConnectedStateChanged -= this.tachController_VciConnectedStateChanged;
                t.VehicleCommunicationInterfaceDescriptorChanged -= this.tachController_VehicleCommunicationInterfaceDescriptorChanged;
                t.ProtocolChanged -= this.tachController_ProtocolChanged;
                t.UseVehicleTypeSelectionChanged -= this.tachController_UseVehicleTypeSelectionChanged;
                t.VehicleTypeChanged -= this.tachController_VehicleTypeChanged;
                t.VehiclePduIdChanged -= this.tachController_VehiclePduIdChanged;
                t.ApiChanged -= this.tachController_ApiChanged;
            }
        }
    }
}
