/*
 * Steps through WWH-OBD data identifiers in windows of three times 18 DIDs, asking
 * WwhObdSupportedDids to probe a batch of detected ECUs from a given start DID. The caller repeats
 * DetectMoreSupportedPids while it returns true, and the fields carry the window start and the
 * working ECU copy between calls. When that copy is empty, the start moves forward 54 DIDs and a
 * fresh copy is taken, until the next window would pass 168 or a probe finds nothing more.
 */
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;
using Velbebex.Common;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Velbebex.Automotive.OBD.J2534.WwhObd
{
    public class PidSupportDetector
    {
        private WwhObdSupportedDids wwhObdSupportedDids;
        /// <summary>
        /// Start DID of the latest probe; null until the first probe, so the first call begins a
        /// new batch at the default Did.
        /// </summary>
        private Did? lastDidStarted;
        /// <summary>
        /// Working copy of the ECUs for the current window, retaken from the caller's list at each
        /// window start.
        /// </summary>
        private List<DetectedEcu>? detectedEcusBatch;
        private bool pidDetectionComplete;
        private bool pidDetectionFailed;

        public PidSupportDetector(WwhObdSupportedDids wwhObdSupportedDids)
        {
            this.wwhObdSupportedDids = wwhObdSupportedDids;
        }

        public bool PidDetectionComplete
        {
            get { return pidDetectionComplete; }
            private set { pidDetectionComplete = value; }
        }

        public bool PidDetectionFailed
        {
            get { return pidDetectionFailed; }
            private set { pidDetectionFailed = value; }
        }

        public bool DetectMoreSupportedPids(ImmutableList<DetectedEcu> detectedEcus)
        {
            if (PidDetectionComplete)
            {
                return false;
            }
            // No ECUs to probe counts as finished detection, not as failure.
            if (detectedEcus.Count == 0)
            {
                PidDetectionComplete = true;
                PidDetectionFailed = false;
                return false;
            }
            Did startDid;
            if (!lastDidStarted.HasValue || detectedEcusBatch == null)
            {
                /* Get the first DID for a new batch of ECUs */
                Tracer.WriteInfo($"FindSupportedPids found {detectedEcus.Count} ECUs");

                Did firstDidForNewBatch = default;
                detectedEcusBatch = detectedEcus.ToList();
                startDid = firstDidForNewBatch;
            }
            else
            {
                /* Continue with the current DID, or move on to the next DIDs once the batch is done */
                Did nextDid = lastDidStarted.Value;
                if (detectedEcusBatch.Count == 0)
                {
                    // Starts run 0, 54, 108, 162; then 162 + 54 = 216 exceeds 168 and ends the
                    // scan.
                    if ((int)nextDid + 18 * 3 > 168)
                    {
                        Tracer.WriteInfo($"Ending DetectMoreSupportedPids since all DIDs has been detected");
                        PidDetectionComplete = true;
                        PidDetectionFailed = false;
                        return false;
                    }
                    GetFirstDidForNewBatch(ref nextDid);
                    detectedEcusBatch = detectedEcus.ToList();
                }
                startDid = nextDid;
            }

            /* Detect the DIDs supported by the current batch of ECUs. */
            bool moreSupportedPidsDetected = wwhObdSupportedDids.DetectAvailableDidsForASingleBatchOfEcus(
                detectedEcusBatch, (int)startDid /* starting DID for 3 times 18 Dids*/);
            // Recorded after the probe so the next call resumes from this window.
            lastDidStarted = startDid;

            // A probe that finds nothing new ends detection even if later windows remain.
            if (!moreSupportedPidsDetected)
            {
                Tracer.WriteInfo($"All DIDs detected");
                PidDetectionComplete = true;
                PidDetectionFailed = false;
            }

            return moreSupportedPidsDetected;
        }

        /// <summary>
        /// Adds one 54-DID window to the start, or leaves it unchanged if the result would exceed
        /// 168; the loop runs at most once because num starts at 1.
        /// </summary>
        private static void GetFirstDidForNewBatch(ref Did lastStartDidInBatch)
        {
            int num = 1;
            while (num > 0)
            {
                Did did = (Did)((int)lastStartDidInBatch + 18 * 3);
                if ((int)did > 168)
                {
                    break;
                }
                lastStartDidInBatch = did;
                num--;
            }
        }
    }
}
