namespace Velbebex.Devices {
    using Common.Dal.DeviceProbes;
    using Drivers;
    using Interfaces.DalDefinitions.Probes;
    using BrivaVik.Signals;
    using System;
    using System.Collections.Generic;
    using Triggers;

    /// <summary>
    ///     Base implementation of a GarraRio device.
    /// </summary>
    public abstract class BaseDevice : IConverter, IDisposable {
        /// <summary>
        ///     The current state of the device.
        /// </summary>
        protected DeviceStates _state;

        /// <summary>
        /// Backing delegates for the events below. Each is replaced as a whole through
        /// Interlocked.CompareExchange rather than changed in place, so a reader always sees a
        /// complete invocation list.
        /// </summary>
        private EventHandler _connected;
        private EventHandler _disconnected;
        private EventHandler _overRange;
        private EventHandler _dataReady;
        private EventHandler _runningState;
        private Action _intelligentProbeStateChanged;
        private EventHandler _licenseStateChanged;
        private DriverHandle _handle;
        /// <summary>
        /// Static, so one lock serializes driver calls across every device instance, not per
        /// device.
        /// </summary>
        private static readonly object _driverLock = new object();

        /// <summary>
        ///     Gets the device information.
        /// </summary>
        /// <value>
        ///     The <see cref="VelbebexDeviceInformation" />.
        /// </value>
        public abstract VelbebexDeviceInformation Information { get; }

        /// <summary>
        ///     Gets the state of the device.
        /// </summary>
        /// <value>
        ///     The device state.
        /// </value>
        public abstract DeviceStates State { get; protected set; }

        /// <summary>
        ///     Gets a value that indicates whether there is data available on the current device.
        /// </summary>
        public abstract bool IsDataAvailable { get; }

        /// <summary>
        ///     Gets a <see cref="T:System.Collections.Generic.List" /> of the current <see cref="IChannel" />.
        /// </summary>
        public abstract IReadOnlyList<IChannel> Channel { get; }

        /// <summary>
        ///     Gets the trigger information.
        /// </summary>
        /// <value>
        ///     The trigger information <see cref="TriggerGroup" />.
        /// </value>
        public abstract ITrigger Trigger { get; }

        /// <summary>
        ///     Gets the <see cref="T:Velbebex.Devices.TimeBase" />.
        /// </summary>
        public abstract ITimeBase TimeBase { get; }

        /// <summary>
        ///     Gets or sets the capture mode.
        /// </summary>
        /// <value>The capture mode.</value>
        public abstract CaptureMode CaptureMode { get; set; }

        /// <summary>
        ///     Gets a value indicating whether infinity-noise-mode is supported.
        /// </summary>
        /// <value>
        ///     <c>true</c> if infinity-noise-mode is supported; otherwise, <c>false</c>.
        /// </value>
        public abstract bool NvhEnabled { get; set; }

        /// <summary>
        ///     Gets version information for the device driver.
        /// </summary>
        /// <value>
        ///     The device driver version.
        /// </value>
        public abstract Version DriverVersion { get; }

        /// <summary>
        ///     Tries to close the connected unit.
        /// </summary>
        public abstract void CloseUnit();

        /// <summary>
        ///     Disables all channels.
        /// </summary>
        public abstract void DisableAllChannels();

        /// <summary>
        ///     Resets all channels to their default state.
        /// </summary>
        public abstract void ResetAllChannels();

        /// <summary>
        ///     Starts capturing data on the connected device.
        /// </summary>
        public abstract void StartCapture();

        /// <summary>
        ///     Stops capturing data on the connected device.
        /// </summary>
        public abstract void StopCapture();

        /// <summary>
        ///     Gets the acquired data from the device.
        /// </summary>
        /// <returns>A <see cref="Signal" /> object containing the acquired data.</returns>
        public abstract Signal[] GetData();

        /// <summary>
        ///     Pings the connected <see cref="BaseDevice" /> device to reset and auto-shutdown counters.
        /// </summary>
        public abstract void Ping();

        /// <summary>
        ///     Occurs when the device is connected to the GarraRio API.
        /// </summary>
        public event EventHandler Connected {
            // Lock-free add. Combine the handler with a snapshot and publish it only if the field
            // still holds that snapshot; otherwise retry with the value another thread stored.
            // Adding null leaves the list unchanged.
            add {
                EventHandler original;
                EventHandler currentValue = _connected;

                do {
                    original = currentValue;
                    currentValue = System.Threading.Interlocked.CompareExchange(ref _connected, original + value,
                        original);
                } while (currentValue != original);
            }

            // Same retry loop for removal. Removing a handler that was never added leaves the list
            // as it was, and removing the last one sets the field back to null.
            remove {
                EventHandler original;
                EventHandler currentValue = _connected;

                do {
                    original = currentValue;
                    currentValue = System.Threading.Interlocked.CompareExchange(ref _connected, original - value,
                        original);
                } while (currentValue != original);
            }
        }

        /// <summary>
        ///     Occurs when the device is disconnected from the GarraRio API.
        /// </summary>
        public event EventHandler Disconnected {
            // Same compare-and-swap loop as Connected, over _disconnected.
            add {
                EventHandler original;
                EventHandler currentValue = _disconnected;

                do {
                    original = currentValue;
                    currentValue = System.Threading.Interlocked.CompareExchange(ref _disconnected, original + value,
                        original);
                } while (currentValue != original);
            }

            remove {
                EventHandler original;
                EventHandler currentValue = _disconnected;

                do {
                    original = currentValue;
                    currentValue = System.Threading.Interlocked.CompareExchange(ref _disconnected, original - value,
                        original);
                } while (currentValue != original);
            }
        }

        /// <summary>
        ///     Occurs when a channel is in an overflow state, which happens when a driver
        ///     cannot represent the value of a sample.
        /// </summary>
        public event EventHandler OverRange {
            // Same compare-and-swap loop as Connected, over _overRange.
            add {
                EventHandler original;
                EventHandler currentValue = _overRange;

                do {
                    original = currentValue;
                    currentValue =
                        System.Threading.Interlocked.CompareExchange(ref _overRange, original + value, original);
                } while (currentValue != original);
            }

            remove {
                EventHandler original;
                EventHandler currentValue = _overRange;

                do {
                    original = currentValue;
                    currentValue =
                        System.Threading.Interlocked.CompareExchange(ref _overRange, original - value, original);
                } while (currentValue != original);
            }
        }

        /// <summary>
        ///     Occurs when data is ready to be retrieved via the polling mechanism.
        /// </summary>
        public event EventHandler DataReady {
            // Same compare-and-swap loop as Connected, over _dataReady.
            add {
                EventHandler original;
                EventHandler currentValue = _dataReady;

                do {
                    original = currentValue;
                    currentValue =
                        System.Threading.Interlocked.CompareExchange(ref _dataReady, original + value, original);
                } while (currentValue != original);
            }

            remove {
                EventHandler original;
                EventHandler currentValue = _dataReady;

                do {
                    original = currentValue;
                    currentValue =
                        System.Threading.Interlocked.CompareExchange(ref _dataReady, original - value, original);
                } while (currentValue != original);
            }
        }

        /// <summary>
        ///     Occurs when the device state switches to running (capture started)
        /// </summary>
        public event EventHandler StateRunning {
            // Same compare-and-swap loop as Connected, over _runningState.
            add {
                EventHandler original;
                EventHandler currentValue = _runningState;

                do {
                    original = currentValue;
                    currentValue =
                        System.Threading.Interlocked.CompareExchange(ref _runningState, original + value, original);
                } while (currentValue != original);
            }

            remove {
                EventHandler original;
                EventHandler currentValue = _runningState;

                do {
                    original = currentValue;
                    currentValue =
                        System.Threading.Interlocked.CompareExchange(ref _runningState, original - value, original);
                } while (currentValue != original);
            }
        }

        /// <summary>
        ///     Occurs when the license state changes.
        /// </summary>
        public event EventHandler LicenseStateChanged {
            // Same compare-and-swap loop as Connected, over _licenseStateChanged.
            add {
                EventHandler original;
                EventHandler currentValue = _licenseStateChanged;

                do {
                    original = currentValue;
                    currentValue =
                        System.Threading.Interlocked.CompareExchange(ref _licenseStateChanged, original + value,
                            original);
                } while (currentValue != original);
            }

            remove {
                EventHandler original;
                EventHandler currentValue = _licenseStateChanged;

                do {
                    original = currentValue;
                    currentValue =
                        System.Threading.Interlocked.CompareExchange(ref _licenseStateChanged, original - value,
                            original);
                } while (currentValue != original);
            }
        }

        /// <summary>
        ///     Occurs when a Velbebex Intelligent Probe is connected or
        ///     disconnected.
        /// </summary>
        public event Action IntelligentProbeStateChanged {
            // Same compare-and-swap loop, for an Action instead of an EventHandler.
            add {
                Action original;
                Action currentValue = _intelligentProbeStateChanged;

                do {
                    original = currentValue;
                    currentValue =
                        System.Threading.Interlocked.CompareExchange(ref _intelligentProbeStateChanged,
                            original + value, original);
                } while (currentValue != original);
            }
            remove {
                Action original;
                Action currentValue = _intelligentProbeStateChanged;

                do {
                    original = currentValue;
                    currentValue =
                        System.Threading.Interlocked.CompareExchange(ref _intelligentProbeStateChanged,
                            original - value, original);
                } while (currentValue != original);
            }
        }

        /// <summary>
        ///     Gets a value that indicates whether the device is connected.
        /// </summary>
        public bool IsConnected => _state == DeviceStates.Ready ||
                                   _state == DeviceStates.Running;

        /// <summary>
        ///     Gets a value that indicates whether there are less than three
        ///     channels on the device.
        /// </summary>
        public bool HasLessThanThreeChannels => Channel.Count < 3;

        /// <summary>
        ///     Gets a value that indicates whether there are three or more
        ///     channels on the device.
        /// </summary>
        public bool HasThreeChannelsOrMore => HasLessThanThreeChannels == false;

        /// <summary>
        ///     Gets or sets the handle.
        /// </summary>
        /// <value>
        ///     The handle.
        /// </value>
        public DriverHandle Handle {
            get => _handle;
            protected set => _handle = value;
        }

        /// <summary>
        ///     Gets the lock object shared by all devices for driver access.
        /// </summary>
        protected static object DriverLock => _driverLock;

        /// <summary>
        ///     Gets the statuses of all attached probes.
        /// </summary>
        public virtual IDeviceProbeStatus[] GetChannelProbeStatuses() {
            // The default returns null rather than an empty array, so callers must check for null.
            return null;
        }

        /// <summary>
        ///     Performs periodic calibration on the specified channel.
        /// </summary>
        /// <param name="channelIndex">The channel index.</param>
        /// <returns>Calibration process results.</returns>
        public virtual CalibrationProcessResult CalibrateChannel(int channelIndex) {
            // Without an override, every channel index is answered with InvalidInput and nothing
            // is calibrated.
            return CalibrationProcessResult.InvalidInput;
        }

        /// <inheritdoc />
        public override bool Equals(object obj) {
            // Any IConverter with equal Information counts as equal, including one that is not a
            // BaseDevice. Two separate objects for the same unit therefore compare equal.
            if (!(obj is IConverter device)) {
                return false;
            }

            return device.Information.Equals(this.Information);
        }

        /// <summary>
        ///     Closes the current device.
        /// </summary>
        /// <exception cref="System.InvalidOperationException"></exception>
        public void Close() {
            // Closing an already closed device is an error, not a no-op.
            if (State == DeviceStates.Closed) {
                throw new System.InvalidOperationException(
                    $"Device [{Information.DisplayName}] already closed.");
            }

            // A device still in the default state has nothing open, so it returns without touching
            // the handle.
            if (State == default(DeviceStates)) {
                return;
            }

            // A running capture is stopped before the unit is closed.
            if (State == DeviceStates.Running) {
                StopCapture();
            }

            // The driver is asked to close the unit only while the handle value is valid. The
            // handle wrapper itself is closed either way.
            if (Handle.IsInvalid == false) {
                CloseUnit();
            }

            // This method does not assign State itself.
            Handle.Close();
        }

        /// <inheritdoc />
        public void Dispose() {
            // Standard dispose pattern: subclasses do their cleanup in Dispose(bool), and
            // finalization is suppressed once that has run.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public override int GetHashCode() {
            // The hash depends only on Information, which keeps it consistent with Equals. For
            // example, if Information hashes to 5, this returns 316. The addition wraps on
            // overflow in the default unchecked context.
            return 311 + Information.GetHashCode();
        }

        /// <summary>
        ///     Raises the license state changed event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The arguments for the event.</param>
        protected internal void OnLicenseStateChanged(object sender, EventArgs args) {
            // Copy to a local before the null test so a concurrent unsubscribe between the test
            // and the call cannot leave a null delegate to invoke. Handlers run synchronously on
            // the caller's thread, and their exceptions reach the caller.
            EventHandler handler = _licenseStateChanged;
            if (handler == null) {
                return;
            }

            handler(sender, args);
        }

        /// <summary>
        ///     Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        ///     true to release both managed and unmanaged resources; false to
        ///     release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing) {
        }

        /// <summary>
        ///     Called when a device is connected.
        /// </summary>
        protected void OnConnected(object sender,EventArgs args) {
            // Same snapshot-then-invoke pattern as OnLicenseStateChanged.
            var handler = _connected;
            if (handler == null) {
                return;
            }

            handler(sender, args);
        }

        /// <summary>
        ///     Called when a device is disconnected.
        /// </summary>
        protected void OnDisconnected(object sender, EventArgs args) {
            var handler = _disconnected;
            if (handler == null) {
                return;
            }

            handler(sender, args);
        }

        /// <summary>
        ///     Raises the data ready event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The arguments for the event.</param>
        protected void OnDataReady(object sender, EventArgs args) {
            var handler = _dataReady;
            if (handler == null) {
                return;
            }

            handler(sender, args);
        }

        /// <summary>
        ///     Raises the overrange event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The arguments for the event.</param>
        protected void OnOverRange(object sender, EventArgs args) {
            var handler = _overRange;
            if (handler == null) {
                return;
            }

            handler(sender, args);
        }

        /// <summary>
        ///     Raises the state running event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">The arguments for the event.</param>
        protected void OnStateRunning(object sender, EventArgs args) {
            var handler = _runningState;
            if (handler == null) {
                return;
            }

            handler(sender, args);
        }

        /// <summary>
        ///     Raises the <see cref="IntelligentProbeStateChanged" /> event.
        /// </summary>
        protected void OnIntelligentProbeStateChanged() {
            // Same snapshot pattern, but the Action takes no sender or arguments.
            var handler = _intelligentProbeStateChanged;
            if (handler == null) {
                return;
            }

            handler();
        }
    }
}
