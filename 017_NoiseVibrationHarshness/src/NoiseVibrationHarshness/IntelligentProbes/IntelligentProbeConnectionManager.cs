/*
 * Tracks which intelligent probes are connected by keeping two views rebuilt from each status
 * snapshot: a per-probe-type record of connected channels and an array indexed by channel.
 * UpdateConnectedProbes refreshes the per-type records first, then the channel array, and only
 * then raises IntelligentProbesChanged, so handlers see both views updated. Per-type records are
 * created on demand, by a status report or a listener registration, and this class never removes
 * them. The presence and channel-count queries read only the per-type records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Interfaces.DalDefinitions;
using Velbebex.Collections.Generic;
using QuavoRix;

namespace NoiseVibrationHarshness.IntelligentProbes
{
    public class IntelligentProbeConnectionManager
    {
        /// <summary>
        /// At most one record per probe type: lookups use SingleOrDefault, and records are added
        /// only through GetProbeInformation after a failed lookup.
        /// </summary>
        private readonly List<IntelligentProbeTypeConnectionInformation> connectedProbesByType = new List<IntelligentProbeTypeConnectionInformation>();
        /// <summary>
        /// Slots hold a status only while that channel's probe is connected; other slots are null.
        /// </summary>
        private IDeviceProbeStatus[] connectedProbesByChannel = Array.Empty<IDeviceProbeStatus>();

        public event EventHandler IntelligentProbesChanged;

        public IReadOnlyCollection<IntelligentProbeTypeConnectionInformation> ConnectedProbesByType => connectedProbesByType;
        public IReadOnlyCollection<IDeviceProbeStatus> ConnectedProbesByZeroBasedChannelIndex => connectedProbesByChannel;

        public void UpdateConnectedProbes(IReadOnlyCollection<IDeviceProbeStatus> probeStatuses)
        {
            // A null snapshot leaves both views unchanged and raises no event.
            if (probeStatuses == null) return;

            UpdateProbeTypeInformation(probeStatuses);
            UpdateChannelStatuses(probeStatuses);

            EventHandler handler = IntelligentProbesChanged;
            if (handler == null) return;
            handler(this, EventArgs.Empty);
        }

        public void AddTargetedProbeEventListener(VelbebexConnectProbe probeType, EventHandler<ProbeConnectionEventArgs> listener)
        {
            // Creating the record here lets a listener attach before its probe type has ever been
            // reported.
            IntelligentProbeTypeConnectionInformation probeInformation = GetProbeInformation(probeType, true);

            if (probeInformation == null) throw new InternalImplementationException(StringLookup.itb(58701));
            probeInformation.ProbeConnectionStateChanged += listener;
        }

        public void RemoveTargetedProbeEventListener(VelbebexConnectProbe probeType, EventHandler<ProbeConnectionEventArgs> listener)
        {
            // Removal never creates a record; an unknown type is ignored.
            IntelligentProbeTypeConnectionInformation probeInformation = GetProbeInformation(probeType, false);
            if (probeInformation == null) return;
            probeInformation.ProbeConnectionStateChanged -= listener;
        }

        public bool IsProbeTypePresent(VelbebexConnectProbe probeType)
        {
            IntelligentProbeTypeConnectionInformation probeInformation = connectedProbesByType.SingleOrDefault(b => b.ProbeType == probeType);
            if (probeInformation == null) return false;
            // A type that was seen but now has no connected channels counts as absent.
            return probeInformation.ConnectedCount > 0;
        }

        public bool AllProbeTypesPresent(params VelbebexConnectProbe[] probeTypes)
        {
            // With no arguments All returns true, while AnyProbeTypePresent returns false.
            return probeTypes.All(IsProbeTypePresent);
        }

        public bool AnyProbeTypePresent(params VelbebexConnectProbe[] probeTypes)
        {
            return probeTypes.Any(IsProbeTypePresent);
        }

        public int GetUtilisedChannelCount()
        {
            // Counts every channel index of every type; a channel listed under two types is
            // counted twice.
            return connectedProbesByType.SelectMany(a => a.ChannelIndices).Count();
        }

        private void UpdateProbeTypeInformation(IReadOnlyCollection<IDeviceProbeStatus> probeStatuses)
        {
            using var enumerator = probeStatuses.WhereNotNull()
                .GroupBy(a => a.ProbeName).GetEnumerator();

            HashSet<VelbebexConnectProbe> reportedProbeTypes = new HashSet<VelbebexConnectProbe>();
            while (enumerator.MoveNext())
            {
                IGrouping<VelbebexConnectProbe?, IDeviceProbeStatus> probeTypeStatuses = enumerator.Current;
                VelbebexConnectProbe? probeType = probeTypeStatuses.Key;
                if (!probeType.HasValue) continue;

                // Statuses with no type or the default type are skipped, so they never create
                // records.
                if (probeType.Value == default(VelbebexConnectProbe)) continue;

                IntelligentProbeTypeConnectionInformation probeInformation = GetProbeInformation(probeType.Value, true);
                if (probeInformation == null) throw new InternalImplementationException(StringLookup.itb(58638));

                reportedProbeTypes.Add(probeType.Value);
                // Only connected statuses contribute; e.g. type A on channel 0 connected and
                // channel 2 disconnected gives A the indices [0].
                probeInformation.ChannelIndices = probeTypeStatuses
                    .Where(a => a.IsConnected).Select(a => a.Channel);
            }

            // Types missing from this snapshot keep their record and listeners, but Take(0) leaves
            // them with no channels.
            foreach (IntelligentProbeTypeConnectionInformation staleInformation in connectedProbesByType.Where(b => !reportedProbeTypes.Contains(b.ProbeType)))
                staleInformation.ChannelIndices = staleInformation.ChannelIndices.Take(0);
        }

        private void UpdateChannelStatuses(IReadOnlyCollection<IDeviceProbeStatus> probeStatuses)
        {
            IDeviceProbeStatus[] statusesArray = Array.Empty<IDeviceProbeStatus>();
            if (probeStatuses != null)
            {
                if (probeStatuses.WhereNotNull().Any())
                {
                    // Length is the highest channel plus one; channels 0 and 3 give length 4,
                    // leaving slots 1 and 2 null, and a later status for the same channel
                    // overwrites an earlier one.
                    statusesArray = new IDeviceProbeStatus[probeStatuses.WhereNotNull().Max(a => a.Channel) + 1];

                    foreach (IDeviceProbeStatus status in probeStatuses.WhereNotNull())
                        statusesArray[status.Channel] = status;
                }
            }

            // Disconnected statuses are replaced by null so the exposed array holds connected
            // probes only.
            connectedProbesByChannel = statusesArray
                .Select(status => status != null && status.IsConnected ? status : null)
                .ToArray();
        }

        /// <summary>
        /// With createIfMissing false this returns null for an unseen type rather than adding a
        /// record.
        /// </summary>
        private IntelligentProbeTypeConnectionInformation GetProbeInformation(VelbebexConnectProbe probeType, bool createIfMissing = false)
        {
            IntelligentProbeTypeConnectionInformation probeInformation = connectedProbesByType.SingleOrDefault(b => b.ProbeType == probeType);

            if (probeInformation == null && createIfMissing)
            {
                probeInformation = new IntelligentProbeTypeConnectionInformation(probeType);
                connectedProbesByType.Add(probeInformation);
            }

            return probeInformation;
        }
    }
}
