/*
 * Enforces a minimum gap between outgoing messages by blocking the calling thread. Callers call
 * SleepIfNecessaryToRespectMaximumAllowedMessageSendingRate before a send and
 * RecordMessageSendingTime after it, so the stored UTC timestamp sets the next wait. The first
 * send never waits.
 */
using System;

namespace Velbebex.Automotive.OBD.J2534
{
    public class J2534MessageSendingThrottle
    {
        /// <summary>
        /// Null until RecordMessageSendingTime is first called, which is what lets the first send
        /// skip waiting.
        /// </summary>
        private DateTimeOffset? _sendingTimeOfPreviousRequest;
        private TimeSpan _scanInterval;

        public J2534MessageSendingThrottle(TimeSpan scanInterval)
        {
            _scanInterval = scanInterval;
        }

        public TimeSpan ScanInterval
        {
            get { return _scanInterval; }
            set { _scanInterval = value; }
        }

        public void SleepIfNecessaryToRespectMaximumAllowedMessageSendingRate()
        {
            int sleepingTimeInMilliseconds;

            if (!_sendingTimeOfPreviousRequest.HasValue)
                return;

            var minimumSendingTimeOfRequest = _sendingTimeOfPreviousRequest.Value + ScanInterval;
            var currentTime = DateTimeOffset.UtcNow;

            if (minimumSendingTimeOfRequest <= currentTime)
                return;

            var intervalSincePreviousRequest = minimumSendingTimeOfRequest - currentTime;

            // Example: previous send at t=0, interval 100 ms, now t=40.2 ms gives 59.8 ms, rounded
            // up to a 60 ms sleep, so rounding never shortens the gap.
            sleepingTimeInMilliseconds = (int)Math.Ceiling(intervalSincePreviousRequest.TotalMilliseconds);

            if (sleepingTimeInMilliseconds < 0)
                return;

            System.Threading.Thread.Sleep(sleepingTimeInMilliseconds);
        }

        public void RecordMessageSendingTime()
        {
            _sendingTimeOfPreviousRequest = DateTimeOffset.UtcNow;
        }
    }
}
