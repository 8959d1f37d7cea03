/*
 * Collects the interface API descriptors found on this machine, according to the enable flags and
 * exclusion lists set on the object. The first read of VehicleCommunicationInterfaceApis builds
 * the list and caches it. Flags and lists changed after that first read have no effect. The J2534,
 * RP1210 and ELM APIs come as one composite entry first, followed by any D-PDU descriptors.
 */
using System;
using System.Collections.Generic;
using Velbebex.Automotive.Iso22900;
using Velbebex.VehicleCommunications;

namespace Velbebex.Automotive.VehicleCommunicationInterfaceApi
{
    public class VciApiDetector
    {
        private IEnumerable<IVehicleCommunicationInterfaceApiDescriptor>? _apiDescriptors;

        /// <summary>
        /// All four detection flags default to true, so every kind is searched unless turned off
        /// before the first read.
        /// </summary>
        public bool Rp1210VciDetectionEnabled { get; set; } = true;
        public bool J2534VciDetectionEnabled { get; set; } = true;
        public bool ElmVciDetectionEnabled { get; set; } = true;
        public bool DpduVciDetectionEnabled { get; set; } = true;
        /// <summary>
        /// The J2534 API names given here are passed to the J2534 descriptor through the composite.
        /// </summary>
        public IEnumerable<string> UnsupportedJ2534Apis { get; set; } = Array.Empty<string>();
        public IEnumerable<uint> UnsupportedIso22900ModuleTypeIds { get; set; } = Array.Empty<uint>();

        public IEnumerable<IVehicleCommunicationInterfaceApiDescriptor> VehicleCommunicationInterfaceApis
        {
            get
            {
                if (_apiDescriptors is null)
                {
                    var apiDescriptors = new List<IVehicleCommunicationInterfaceApiDescriptor>();

                    CompositeApiDescriptor compositeInterfaceSelector = new(
                        J2534VciDetectionEnabled,
                        Rp1210VciDetectionEnabled,
                        ElmVciDetectionEnabled,
                        UnsupportedJ2534Apis);

                    // The composite is dropped when none of its enabled APIs is present; if all
                    // three are disabled it is always dropped.
                    if (compositeInterfaceSelector.ExistsOnSystem)
                    {
                        apiDescriptors.Add(compositeInterfaceSelector);
                    }

                    if (DpduVciDetectionEnabled)
                    {
                        // D-PDU APIs are added as separate entries, not merged into the composite,
                        // and the module type ids listed above are passed to the search to be
                        // excluded.
                        apiDescriptors.AddRange(DpduApiProvider.DiscoverApis(UnsupportedIso22900ModuleTypeIds));
                    }

                    _apiDescriptors = apiDescriptors;
                }

                return _apiDescriptors;
            }
        }
    }
}
