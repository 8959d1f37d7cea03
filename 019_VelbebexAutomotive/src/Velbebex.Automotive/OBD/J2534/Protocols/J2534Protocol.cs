/*
 * Runs one pass-through channel for a vehicle protocol: it holds the API handle and channel id,
 * spaces outgoing writes through a throttle, reads replies through J2534MessageReader, and keeps a
 * local list of message filters. A PID request flows from CreatePidRequestConfiguration, which
 * wraps the subclass's CreatePidRequestMessage in an envelope, through SendAndGetReader, which
 * clears, throttles, writes and checks errors. It then goes to ReadResponse, which reads until
 * ExtractResponse finds a reply matching the mode and PID and hands it to the subclass's
 * ExtractPayload. Dispose clears filters before disconnecting the channel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velbebex.Automotive.Configuration.Iso15765;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Common;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    public abstract class J2534Protocol : IDisposable
    {
        #region Fields

        /// <summary>
        /// Used on every write in SendAndGetReader: the sleep check runs before the new send time
        /// is recorded, so each write is spaced from the previous one.
        /// </summary>
        private readonly J2534MessageSendingThrottle _messageSendingThrottle;
        private bool _wasDisposed = false;
        private readonly IPassThruApi _api;
        /// <summary>
        /// Set to 0 by Dispose after the channel is disconnected.
        /// </summary>
        private uint _channelId;
        /// <summary>
        /// Kept in step with the driver by RemoveFilterById and ClearFilters.
        /// </summary>
        private readonly List<ActiveJ2534MessageFilter> _activeMessageFilters;

        #endregion

        #region Constructors and Destructors

        protected J2534Protocol(IPassThruApi api, uint channelId,
            J2534MessageSendingThrottle messageSendingThrottle)
        {
            this._messageSendingThrottle = messageSendingThrottle;
            this._api = api;
            this._channelId = channelId;
            this._activeMessageFilters = new List<ActiveJ2534MessageFilter>();
        }

        #endregion

        #region Public Properties

        public abstract ObdiiProtocol ObdiiProtocol { get; }

        public string Name => ProtocolRegistry.GetProtocolName(this.ObdiiProtocol);

        protected IPassThruApi Api => this._api;

        protected uint ChannelId
        {
            get => this._channelId;
            set => this._channelId = value;
        }
        protected abstract uint ProtocolId { get; }

        protected List<ActiveJ2534MessageFilter> ActiveMessageFilters => this._activeMessageFilters;

        #endregion Properties

        #region Public Methods and Operators

        /// <summary>
        /// On a 64-bit process, first reads and discards up to 32 pending messages with a 10 ms
        /// timeout, ignoring the result. The ClearRxBuffer ioctl is then issued on every call,
        /// whatever the process bitness.
        /// </summary>
        public void ClearIncomingMessageQueue()
        {
            if (Environment.Is64BitProcess == true)
            {
                var messages = new PassThruMessage[32];

                for (int i = 0; i < messages.Length; i++)
                {
                    messages[i] = new PassThruMessage(this.ProtocolId);
                }

                uint numberOfMessages = (uint)messages.Length;

                this.Api.ReadMsgs(this.ChannelId, messages, ref numberOfMessages, 10);
            }

            this.Api.Ioctl(this.ChannelId, IoCtlId.ClearRxBuffer, null, null);
        }

        public string GetLastErrorMessageFromApi()
        {
            return this.Api.GetLastError();
        }

        public List<ActiveJ2534MessageFilter> GetActiveMessageFilters()
        {
            // Returns a new list, so callers adding or removing entries do not change the tracked
            // set.
            return this.ActiveMessageFilters.ToList();
        }

        /// <summary>
        /// Always clears the incoming queue first, so the returned reader only sees traffic that
        /// arrives after this write.
        /// </summary>
        public J2534MessageReader SendMessage(PassThruMessage messageForTransmission,
            uint sendRequestTimeoutInMs, uint receiveResponseTimeoutInMs)
        {
            return this.SendAndGetReader(messageForTransmission, sendRequestTimeoutInMs, receiveResponseTimeoutInMs, true, true);
        }

        /// <summary>
        /// Send-only overload: the receive timeout is 0 and no reader is created; the caller
        /// decides whether stale input is cleared.
        /// </summary>
        public void SendMessage(PassThruMessage messageForTransmission, uint sendRequestTimeoutInMs,
            bool clearIncomingMessageQueueBeforeSending)
        {
            this.SendAndGetReader(messageForTransmission, sendRequestTimeoutInMs, 0, clearIncomingMessageQueueBeforeSending,
                false);
        }

        public J2534MessageReader GetMessageReader(uint receiveResponseTimeoutInMs)
        {
            return new J2534MessageReader(receiveResponseTimeoutInMs, this._api, ChannelId, ProtocolId);
        }

        /// <summary>
        /// Reads at most one message with a zero timeout. ERR_TIMEOUT and ERR_BUFFER_EMPTY count as
        /// "nothing waiting" and give null. Any other error goes to CheckApiError with the received
        /// count; on a non-dummy API a count of 0 there raises an exception.
        /// </summary>
        public PassThruMessage? ReadIncomingMessageButDoNotWait()
        {
            var messages = new PassThruMessage[] {new PassThruMessage(this.ProtocolId) };

            uint numberOfMessages = (uint)messages.Length;
            var error = this.Api.ReadMsgs(this.ChannelId, messages, ref numberOfMessages, 0);

            bool messageReceived = numberOfMessages == 1;

            if (messageReceived)
            {
                MessageTracing.TraceMessageData(messages, error);
            }

            bool isTimeoutError = error == PassThruError.ERR_TIMEOUT || error == PassThruError.ERR_BUFFER_EMPTY;

            if (error != PassThruError.STATUS_NOERROR && !isTimeoutError)
            {
                this.ThrowExceptionIfErrorOrCouldNotSendTargetMessageEvenAfterMultipleAttempts(error, numberOfMessages);
            }

            return messageReceived ? (PassThruMessage?)messages[0] : null;
        }

        /// <summary>
        /// The same timeout bounds both the write and the wait for a reply. The result is null when
        /// the subclass builds no request message, or when the reader runs out of messages before a
        /// matching reply arrives.
        /// </summary>
        public byte[] SendPidRequest(IObdiiPidLowerRequest pidRequest, uint timeout, bool allowRedirection)
        {
            PassThruMessage messageForTransmission;
            J2534MessageReader reader;
            byte[] pidResponse = null;

            var requestConfiguration = this.CreatePidRequestConfiguration((byte) pidRequest.TestMode, pidRequest.Pid, allowRedirection);

            if (requestConfiguration != null)
            {
                messageForTransmission = requestConfiguration.GetMessage();

                reader = this.SendMessage(messageForTransmission, timeout, timeout);

                pidResponse = ReadResponse(reader, requestConfiguration);
            }

            return pidResponse;
        }

        /// <summary>
        /// The base returns null; protocols that can read the value override this and the two
        /// methods below.
        /// </summary>
        public virtual string AcquireVin()
        {
            return null;
        }

        public virtual string AcquireCnhiPinViaUds()
        {
            return null;
        }

        public virtual string AcquireCnhiPinViaKwp2000()
        {
            return null;
        }

        /// <summary>
        /// StopMsgFilter is called even for ids not in the local list, and its result is ignored.
        /// The return value only reports whether the id was tracked locally.
        /// </summary>
        public bool RemoveFilterById(uint filterId)
        {
            int index;

            this._api.StopMsgFilter(this.ChannelId, filterId);
            index = this.ActiveMessageFilters.FindIndex(x => x.FilterId == filterId);

            var removed = index >= 0;

            if (removed)
            {
                this.ActiveMessageFilters.RemoveAt(index);
            }

            return removed;
        }

        public void ClearFilters()
        {
            Trace.WriteLine($"ClearFilters");
            // Walks backward so RemoveAt never shifts an entry that has not been visited yet.
            for (var index = this.ActiveMessageFilters.Count - 1; index >= 0; index--)
            {
                var activeMessageFilter = this.ActiveMessageFilters[index];
                this.ActiveMessageFilters.RemoveAt(index);
                this._api.StopMsgFilter(this.ChannelId, activeMessageFilter.FilterId);
            }

            // After the per-filter stops, the whole channel's filters are cleared and pending
            // input is flushed.
            this._api.IoctlIntPtr(this.ChannelId, IoCtlId.ClearMsgFilters, IntPtr.Zero, IntPtr.Zero);
            this.ClearIncomingMessageQueue();
        }

        #endregion

        #region Explicit Interface Methods

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        internal abstract byte[] ExtractPayload(PassThruMessage message);

        internal abstract PassThruMessage? CreatePidRequestMessage(byte mode, byte pid, bool allowRedirection);

        /// <summary>
        /// For the dummy API, ERR_FAILED with exactly one message throws with the API's last error
        /// text, a count of 0 defers to PassThruApi.CheckError, and every other case returns
        /// quietly. For a real API, CheckError runs first; if it does not throw, a count of 0 still
        /// raises an exception built from the error and the last error text.
        /// </summary>
        internal static void CheckApiError(IPassThruApi api,
            PassThruError error, uint numberOfMessages)
        {
            if (api.Name == PassThruApi.DummyApiName)
            {
                if (error == PassThruError.ERR_FAILED && numberOfMessages == 1)
                {
                    throw new J2534VehicleMessagingException("Error: " + api.GetLastError(), error);
                }

                if (numberOfMessages == 0)
                {
                    PassThruApi.CheckError(error);
                }

                return;
            }

            bool couldNotSendTargetMessageEvenAfterMultipleAttempts = numberOfMessages == 0;

            PassThruApi.CheckError(error);

            if (couldNotSendTargetMessageEvenAfterMultipleAttempts)
            {
                var message = "Error: " + api.GetLastError();

                throw J2534VehicleMessagingException.CreateException(error, message);
            }
        }

        /// <summary>
        /// The mode byte is masked with 0x3F so a reply's mode matches the request's: a reply mode
        /// of 0x41 gives 0x41 &amp; 0x3F = 0x01, matching request mode 0x01. The PID byte is only
        /// compared when ExtraDataIndex is above 0.
        /// </summary>
        internal virtual bool IsResponse_CatchesSemiCommonException(ObdiiMode mode, byte pid, PassThruMessage message)
        {
            bool result = false;

            bool hasMoreThanOneByte = message.ExtraDataIndex > 0;
            bool modesMatch = (message.Data[Constants.PositionOfModeByte] & 0x3F) == (byte) mode;

            if (hasMoreThanOneByte && modesMatch)
            {
                result = message.Data[Constants.PositionOfPidByte] == pid;
            }

            return result;
        }

        /// <summary>
        /// The order of steps is: optional queue clear, throttle wait, record the send time, write
        /// a one-element array, trace the sent bytes up to DataSize, then check the error. The
        /// driver updates the count through ref, and that updated count feeds the error check. The
        /// bytes are traced before the check, so failed writes are logged too.
        /// </summary>
        internal J2534MessageReader SendAndGetReader(PassThruMessage messageForTransmission,
            uint sendRequestTimeoutInMs, uint receiveResponseTimeoutInMs, bool clearIncomingMessageQueueBeforeSending,
            bool createMessageReader)
        {
            J2534MessageReader reader = null;
            uint numberOfMessageToSend;
            PassThruError error;

            if (clearIncomingMessageQueueBeforeSending)
            {
                this.ClearIncomingMessageQueue();
            }

            PassThruMessage[] messageArrayForTransmission = new PassThruMessage[1];

            messageArrayForTransmission[0] = messageForTransmission;

            numberOfMessageToSend = (uint)messageArrayForTransmission.Length;

            _messageSendingThrottle.SleepIfNecessaryToRespectMaximumAllowedMessageSendingRate();

            this._messageSendingThrottle.RecordMessageSendingTime();

            error =
                this.Api.WriteMsgs(
                    this.ChannelId,
                    messageArrayForTransmission,
                    ref numberOfMessageToSend,
                    sendRequestTimeoutInMs);

            var messageSpan = messageArrayForTransmission[0].Data.AsSpan();

            Tracer.WriteBytes(messageSpan.Slice(0, (int)messageArrayForTransmission[0].DataSize), ByteLogPrefix.Tx);

            this.ThrowExceptionIfErrorOrCouldNotSendTargetMessageEvenAfterMultipleAttempts(error,
                numberOfMessageToSend);

            reader = null;

            if (createMessageReader)
            {
                reader = this.GetMessageReader(receiveResponseTimeoutInMs);
            }

            return reader;
        }

        /// <summary>
        /// Both ranges of the frame info carry the same (mode, pid) pair. ExtractResponse later
        /// reads the expected reply from the second range, and ApplyResponseHeader reads from the
        /// first. Returns null when the subclass gives no message.
        /// </summary>
        internal virtual PassThruEnvelope CreatePidRequestConfiguration(byte mode, byte pid, bool allowRedirection,
            CanAddress canAddress = null)
        {
            PassThruEnvelope requestConfiguration = null;

            PassThruMessage? message = this.CreatePidRequestMessage(mode, pid, allowRedirection);

            if (message.HasValue)
            {
                var range = new IndexRange(mode, pid);
                var frameInfo = new FrameInfo(false, range, range);
                requestConfiguration = new PassThruEnvelope(message.Value, frameInfo);
            }

            return requestConfiguration;
        }

        protected void ClearOutgoingMessageQueue()
        {
            this.Api.Ioctl(this.ChannelId, IoCtlId.ClearTxBuffer, null, null);
        }

        /// <summary>
        /// The flag is set before any work, so repeated calls return at once. When disposing is
        /// false, nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this._wasDisposed)
            {
                return;
            }

            this._wasDisposed = true;

            if (disposing)
            {
                this.ClearFilters();
                Trace.WriteLine("Disconnecting channel");
                this.Api.Disconnect(this.ChannelId);
                this.ChannelId = 0;
            }
        }

        /// <summary>
        /// Only acts when the frame info is active. It sets the reply mode bit on the first range's
        /// start and writes its end as the PID: a range of (0x01, 0x0C) gives a mode byte of 0x41
        /// and a PID byte of 0x0C.
        /// </summary>
        private static void ApplyResponseHeader(PassThruMessage message, FrameInfo frameInfo)
        {
            if (frameInfo.GetActive())
            {
                var range = frameInfo.GetFirstRange();
                var pid = range.GetEnd();
                var mode = 0x40 | range.GetStart();

                message.Data[Constants.PositionOfModeByte] = (byte)mode;
                message.Data[Constants.PositionOfPidByte] = (byte)pid;
            }
        }

        private void ThrowExceptionIfErrorOrCouldNotSendTargetMessageEvenAfterMultipleAttempts(PassThruError error,
            uint numberOfMessages)
        {
            CheckApiError(this.Api, error, numberOfMessages);
        }

        /// <summary>
        /// Messages that do not match the request are skipped and reading continues. The loop stops
        /// with null when there is no reader or the reader returns no message.
        /// </summary>
        private byte[] ReadResponse(J2534MessageReader reader, PassThruEnvelope requestConfiguration)
        {
            byte[] pidResponse;

            do
            {
                PassThruMessage? message = reader != null ? reader.ReadMessage() : null;

                if (!message.HasValue)
                {
                    return null;
                }

                pidResponse = ExtractResponse(requestConfiguration, message.Value);
            }
            while (pidResponse == null);

            return pidResponse;
        }

        /// <summary>
        /// Mode and PID come from the second range: its start is the mode and its end is the PID. A
        /// match rewrites the header before the subclass extracts the payload; a mismatch returns
        /// null so ReadResponse keeps reading.
        /// </summary>
        private byte[] ExtractResponse(PassThruEnvelope requestConfiguration, PassThruMessage message)
        {
            byte[] pidResponse = null;

            var frameInfo = requestConfiguration.GetFrameInfo();
            var mode = (ObdiiMode)(byte)frameInfo.GetSecondRange().GetStart();
            var pid = frameInfo.GetSecondRange().GetEnd();

            if (this.IsResponse_CatchesSemiCommonException(mode, (byte)pid, message))
            {
                ApplyResponseHeader(message, frameInfo);
                pidResponse = this.ExtractPayload(message);
            }

            return pidResponse;
        }

        #endregion
    }
}
