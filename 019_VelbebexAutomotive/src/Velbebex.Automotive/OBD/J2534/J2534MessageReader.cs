/*
 * Reads incoming pass-through messages one at a time within one overall time budget. Each
 * ReadMessage call passes the remaining budget to ReadMsgs as its timeout. When a message arrives,
 * the measured duration is subtracted from the budget. When none arrives, the budget is set to
 * zero, so later calls return null at once. The budget is never restored, so one reader serves a
 * single response window.
 */
using System;
using System.Linq;
using System.Diagnostics;
using Velbebex.Automotive.OBD.J2534.Protocols;

namespace Velbebex.Automotive.OBD.J2534
{
    public class J2534MessageReader
    {
        private IPassThruApi _api;
        private uint _channelId;
        private uint _protocolId;
        private long _maximumReadingTimeInMilliseconds;
        private readonly long _initialReadingTimeInMilliseconds;

        public J2534MessageReader(uint maximumReadingTimeInMilliseconds, IPassThruApi api, uint channelId, uint protocolId)
        {
            _api = api;
            _channelId = channelId;
            _protocolId = protocolId;
            _maximumReadingTimeInMilliseconds = maximumReadingTimeInMilliseconds;
            _initialReadingTimeInMilliseconds = maximumReadingTimeInMilliseconds;
        }

        /// <summary>
        /// Returns the budget given at construction, not the time still remaining.
        /// </summary>
        public long MaximumReadingTimeInMilliseconds
        {
            get { return _initialReadingTimeInMilliseconds; }
        }
        
        public PassThruMessage? ReadMessage()
        {
            if (_maximumReadingTimeInMilliseconds <= 0)
                return null;

            // A one-element array, so each call reads at most one message.
            PassThruMessage[] messages = new PassThruMessage[] { new PassThruMessage(_protocolId) };
            PassThruError error;

            uint numberOfMessages = (uint)messages.Length;

            var stopwatch = new Stopwatch();
            stopwatch.Reset();
            stopwatch.Start();

            // numberOfMessages goes in as 1, the array size, and comes back as the count actually
            // read.
            error = _api.ReadMsgs(_channelId, messages, ref numberOfMessages, (uint)_maximumReadingTimeInMilliseconds);

            stopwatch.Stop();

            bool messageReceived = numberOfMessages > 0;

            if (messageReceived)
                MessageTracing.TraceMessageData(messages, error);

            // Timeout and empty buffer are normal results of waiting and fall through to the null
            // return. Other errors go to J2534Protocol.CheckApiError.
            if (error != PassThruError.STATUS_NOERROR && error != PassThruError.ERR_TIMEOUT && error != PassThruError.ERR_BUFFER_EMPTY)
                ThrowExceptionIfNecessaryBasedOnTheError(error, numberOfMessages);

            if (messageReceived)
            {
                // Example: a 500 ms budget and a read that took 120.3 ms, rounded up to 121, leave
                // 379. The clamp keeps a slow read from making the budget negative.
                _maximumReadingTimeInMilliseconds -= GetElapsedMilliseconds(stopwatch);
                _maximumReadingTimeInMilliseconds = Math.Max(0L, _maximumReadingTimeInMilliseconds);
                return messages[0];
            }

            _maximumReadingTimeInMilliseconds = 0;
            return null;
        }

        private static long GetElapsedMilliseconds(Stopwatch stopwatch)
        {
            // Ticks divided by Frequency gives seconds, times 1000 gives milliseconds, rounded up
            // so partial milliseconds count against the budget.
            return (long)Math.Ceiling(stopwatch.ElapsedTicks / (double)Stopwatch.Frequency* 1000);
        }

        private void ThrowExceptionIfNecessaryBasedOnTheError(PassThruError error, uint numberOfMessages)
        {
            J2534Protocol.CheckApiError(_api, error, numberOfMessages);
        }
    }
}
