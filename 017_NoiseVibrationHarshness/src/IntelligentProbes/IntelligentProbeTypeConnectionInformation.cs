namespace NoiseVibrationHarshness.IntelligentProbes
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Velbebex.Interfaces.DalDefinitions;

    #endregion

    /// <summary>
    /// Provides data about the connection state of an IP type in the VelbebexLog DAL.
    /// </summary>
    public class IntelligentProbeTypeConnectionInformation
    {
        #region Private Constants and Fields

        /// <summary>
        /// The type of IP information represented by this instance.
        /// </summary>
        private readonly VelbebexConnectProbe probeType;

        /// <summary>
        /// The currently connected channels for this VelbebexConnect Probe type.
        /// </summary>
        private IEnumerable<int> channelIndices = Array.Empty<int>();

        /// <summary>
        /// Gets fired if a channel of this probe type becomes available or goes offline.
        /// </summary>
        private EventHandler<ProbeConnectionEventArgs>? probeConnectionStateChanged;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initialises a new instance of the <see cref="IntelligentProbeTypeConnectionInformation"/> class.
        /// </summary>
        /// <param name="probeType">
        /// The type of IP information represented by this instance.
        /// </param>
        public IntelligentProbeTypeConnectionInformation(VelbebexConnectProbe probeType)
        {
            this.probeType = probeType;
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Gets fired if a channel of this probe type becomes available or goes offline.
        /// </summary>
        /// <remarks>
        /// This event might fire if one probes type not associated with the current analysis is plugged/unplugged.
        /// </remarks>
        public event EventHandler<ProbeConnectionEventArgs>? ProbeConnectionStateChanged
        {
            add
            {
                EventHandler<ProbeConnectionEventArgs>? original;
                EventHandler<ProbeConnectionEventArgs>? recorded;

                do
                {
                    // Delegates are immutable: original + value builds a new delegate, and the
                    // compare-exchange swaps it in only if no other thread changed the field in
                    // the meantime. Otherwise the loop retries with the newer value, so concurrent
                    // subscriptions are not lost.
                    recorded = probeConnectionStateChanged;
                    original = recorded;
                    recorded = Interlocked.CompareExchange(ref probeConnectionStateChanged, original + value, original);
                }

                while (recorded != original);
            }

            remove
            {
                EventHandler<ProbeConnectionEventArgs>? original;
                EventHandler<ProbeConnectionEventArgs>? recorded;

                do
                {
                    // Same retry loop as add. Removing a handler that was never added yields an
                    // equal delegate, and the swap still succeeds.
                    recorded = probeConnectionStateChanged;
                    original = recorded;
                    recorded = Interlocked.CompareExchange(ref probeConnectionStateChanged, original - value, original);
                }

                while (recorded != original);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the type of IP information represented by this instance.
        /// </summary>
        public VelbebexConnectProbe ProbeType => probeType;

        /// <summary>
        /// Gets a value indicating whether any IP of this type are connected.
        /// </summary>
        public bool AnyConnected => ConnectedCount > 0;

        /// <summary>
        /// Gets the number of IP of this type are connected.
        /// </summary>
        public int ConnectedCount => ChannelIndices.Count();

        /// <summary>
        /// Gets or sets the index of every channel carrying an IP of this type, one-based.
        /// </summary>
        /// <remarks>Setting this property will raise the <see cref="ProbeConnectionStateChanged"/> event.</remarks>
        public IEnumerable<int> ChannelIndices
        {
            // Returns the deferred OrderBy sequence, so each enumeration sorts again and reflects
            // later changes to the assigned collection. ConnectedCount also re-enumerates it on
            // every call.
            get => channelIndices;

            set
            {
                var orderedValue = value.OrderBy(a => a);
                // The differences are taken from the old and new sets before the field is
                // replaced. ToArray fixes them at this point. Example: old {1, 3} and new {3, 4}
                // give disconnected {1} and connected {4}; channel 3 raises nothing. Except yields
                // distinct values, so a repeated channel raises only one event.
                var disconnectedIndices = channelIndices.Except(value).ToArray();
                var connectedIndices = value.Except(channelIndices).ToArray();
                // Updated before any event fires, so handlers that read ChannelIndices see the new
                // set.
                channelIndices = orderedValue;

                // All disconnection events are raised before any connection event, synchronously
                // and on the setter's thread.
                for (var i = 0; i < disconnectedIndices.Length; i++)
                {
                    var channel = disconnectedIndices[i];
                    probeConnectionStateChanged?.Invoke(this, new ProbeConnectionEventArgs(channel, false));
                }

                // The array is reused, so the second loop raises the connection events.
                disconnectedIndices = connectedIndices;

                for (var i = 0; i < disconnectedIndices.Length; i++)
                {
                    var channel = disconnectedIndices[i];
                    probeConnectionStateChanged?.Invoke(this, new ProbeConnectionEventArgs(channel, true));
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Provides data about the connection state of an IP.
    /// </summary>
    public class ProbeConnectionEventArgs : EventArgs
    {
        #region Private Constants and Fields

        /// <summary>
        /// If <see langword="true"/>, the channel is connected to an IP.
        /// </summary>
        private readonly bool isPresent;

        /// <summary>
        /// The connected channel index, one-based.
        /// </summary>
        private readonly int channel;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initialises a new instance of the <see cref="ProbeConnectionEventArgs"/> class.
        /// </summary>
        /// <param name="channel">
        /// The connected channel index, one-based.
        /// </param>
        /// <param name="isPresent">
        /// If <see langword="true"/>, the channel is connected to an IP.
        /// </param>
        public ProbeConnectionEventArgs(int channel, bool isPresent)
        {
            this.isPresent = isPresent;
            this.channel = channel;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the channel is connected to an IP.
        /// </summary>
        public bool IsPresent => isPresent;

        /// <summary>
        /// Gets the connected channel index, one-based.
        /// </summary>
        public int Channel => channel;

        #endregion
    }
}
