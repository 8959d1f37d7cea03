using System;
using Velbebex.Automotive.Configuration;
using Velbebex.Automotive.VehicleTypeDefinitions;
using Velbebex.Automotive.VehicleTypeDefinitions.General;

namespace Velbebex.Automotive.OBD
{
    /// <summary>
    /// The arguments passed to a <see cref="VciCommunicationHandler"/> upon instantiation.
    /// </summary>
    public class VciCommunicationHandlerConstructorArguments
    {
        /// <summary>
        /// Serializable object that is used to store fingerprinted OBD-II information.
        /// </summary>
        public required CustomObdiiStoringClass CustomObdiiStoringClass { get; init; }

        /// <summary>
        /// When this is true, VALVIVEL OEM specific code can be executed.
        /// </summary>
        public bool RunningValvivelOemVersionOfApplication { get; init; }

        /// <summary>
        /// Settings Velbebex gives customers to customize their communication in certain situations.
        /// </summary>
        public required AdvancedConfiguration AdvancedConfiguration { get; init; }
        
        /// <summary>
        /// Only applicable if the vehicle type supports OBD-II.  
        /// When false, OBD-II PCM calibrations will not be pulled during a communications scan.
        /// When true, OBD-II PCM calibrations vehicle parameters will be captured during a communications scan.
        /// </summary>
        public bool ObdiiVinCaptureEnabled { get; init; } = false;

        /// <summary>
        /// Like the other capture switches, this defaults to false, so a caller that leaves it
        /// unset gets no capture of that kind. Being init-only, it is fixed once the arguments
        /// object is built.
        /// </summary>
        public bool WwhObdVinCaptureEnabled { get; init; } = false;

        /// <summary>
        /// Off by default; set independently of ObdiiVinCaptureEnabled.
        /// </summary>
        public bool UdsOnCanVinCaptureEnabled { get; init; } = false;
        
        /// <summary>
        /// Off by default; can only be set through an object initializer.
        /// </summary>
        public bool J1939VinCaptureEnabled { get; init; } = false;
        
        /// <summary>
        /// Off by default; independent of the VIN capture switches above.
        /// </summary>
        public bool UdsPinOnCanCaptureEnabled { get; init; } = false;
        
        /// <summary>
        /// Off by default; each switch is read on its own, so enabling one enables no other.
        /// </summary>
        public bool Kwp2000PinOnIso15765Enabled { get; init; } = false;

        /// <summary>
        /// The time span between the start of one scan process and the next one when scanning in a background thread.
        /// </summary>
        public TimeSpan ScanInterval { get; init; } = TimeSpan.Zero;

        /// <summary>
        /// The VCI manufacturer and protocol on that VCI wanted by the user.
        /// </summary>
        public required VciAndProtocol UserSelectedVciAndProtocol { get; init; }

        /// <summary>
        /// The <see cref="General.VehicleType"/> to be targeted by the <see cref="VciCommunicationHandler"/>.
        /// </summary>
        public VehicleType VehicleType { get; init; } = VehicleType.Unrecognized;

        /// <summary>
        /// The unique Id of the Velbebex Diagnostic Unit wanting to communicate with a vehicle.
        /// </summary>
        public Guid? VehiclePduId { get; init; }
    }
}
