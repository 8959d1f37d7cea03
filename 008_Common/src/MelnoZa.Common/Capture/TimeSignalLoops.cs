using Velbebex.Common;
using BrivaVik.Signals;

namespace MelnoZa.Common.Capture
{
    /// <summary>
    /// Represents a class for storing a number of signal loops, each
    /// containing an actual and historical loop.
    /// </summary>
    public partial class TimeSignalLoops
    {
        private readonly List<SignalLoop> _actualSignals;
        private readonly List<SignalLoop> _historySignals;
        private readonly int _activeChannels;

        /// <summary>
        /// Each channel gets an actual loop sized by time and a history loop sized by historyTime.
        /// </summary>
        public TimeSignalLoops(int numberOfChannel, double time, double historyTime)
            : this(numberOfChannel)
        {
            for (int i = 0; i < numberOfChannel; i++)
            {
                _actualSignals.Add(new SignalLoop(time));
                _historySignals.Add(new SignalLoop(historyTime));
            }
        }

        /// <summary>
        /// Both lists start empty. Load fills only the history list.
        /// </summary>
        private TimeSignalLoops(int activeChannels)
        {
            _activeChannels = activeChannels;
            _actualSignals = new List<SignalLoop>(activeChannels);
            _historySignals = new List<SignalLoop>(activeChannels);
        }

        public int ActiveChannels
        {
            get { return _activeChannels; }
        }

        public BrivaVik.Signals.SignalS this[int x] => _actualSignals[x].Signal;

        /// <summary>
        /// Loads the parameters of the structure from a given stream.
        /// </summary>
        /// <param name="br">
        /// Binary reader attached to the file containing the data to be loaded.
        ///</param>
        /// <returns>
        /// An instance of a newly created object.
        /// </returns>
        public static TimeSignalLoops Load(BinaryReader br)
        {
            TimeSignalLoops tsl;
            SignalLoop[] sbuf;
            int i;

            int channels = br.ReadInt32();
            if (channels < 0)
            {
                throw new InvalidDataException("Invalid number of channels.");
            }

            Stream stream = br.BaseStream;
            // Each channel record starts with at least one double, so a count above the remaining
            // doubles means corrupt data. This also avoids allocating a huge array. For example,
            // 16 bytes left allow at most 2 channels. It is checked only on seekable streams.
            if (stream.CanSeek && channels > (stream.Length - stream.Position) / sizeof(double))
            {
                throw new InvalidDataException("Number of channels exceeds the stored data.");
            }

            // A loaded instance has no actual loops, so the indexer, Append and CheckSignals index
            // an empty list.
            tsl = new TimeSignalLoops(channels);

            sbuf = new SignalLoop[channels];
            for (i = 0; i < channels; i++)
            {
                try
                {
                    sbuf[i] = SignalLoop.Load(br);
                }
                catch (EndOfStreamException ex)
                {
                    Tracer.WriteInfo("File might corrupted.");
                    // A stream that ends early is reported as invalid data, with the original
                    // exception kept as the inner exception.
                    throw new InvalidDataException("Stored data ends before all channels are read.", ex);
                }
            }

            tsl._historySignals.AddRange(sbuf);
            return tsl;
        }

        /// <summary>
        /// Resets the data for the channels.
        /// </summary>
        public void Reset()
        {
            // Skips instances created by Load, whose actual list is empty while ActiveChannels may
            // be non-zero.
            if (_actualSignals.Count > 0)
            {
                for (int i = 0; i < ActiveChannels; i++)
                {
                    _actualSignals[i].Reset();
                    _historySignals[i].Reset();
                }
            }
        }

        /// <summary>
        /// Appends sample data for a specific channel.
        /// </summary>
        /// <param name="channel">Channel sampled.</param>
        /// <param name="signal">Signal.</param>
        public void Append(int channel, BrivaVik.Signals.Signal signal)
        {
            // History should reflect the original input.
            _actualSignals[channel].Add(signal);
            _historySignals[channel].Add(signal);
        }

        /// <summary>
        /// Gets the history signal for the requested channel.
        /// </summary>
        /// <param name="channel">Zero-based channel number</param>
        public BrivaVik.Signals.SignalS History(int channel) => _historySignals[channel].Signal;

        /// <summary>
        /// Saves the history channels to the file using the specified writer.
        /// </summary>
        /// <param name="bw">
        /// Binary writer to be used to save history of the channels.
        /// </param>
        public void Save(BinaryWriter bw)
        {
            // The channel count is written first, then one record per history loop, in the order
            // Load reads them.
            bw.Write(ActiveChannels);
            foreach (SignalLoop h in _historySignals)
            {
                h.Save(bw);
            }
        }

        /// <summary>
        /// Quick check up whether all of the channels hold a signal.
        /// </summary>
        /// <returns>
        /// True means every channel has a signal.
        /// </returns>
        public bool CheckSignals()
        {
            for (int i = 0; i < ActiveChannels; i++)
            {
                if (!_actualSignals[i].HasSignal())
                {
                    return false;
                }
            }

            // Also true when there are no channels.
            return true;
        }
    }
}
