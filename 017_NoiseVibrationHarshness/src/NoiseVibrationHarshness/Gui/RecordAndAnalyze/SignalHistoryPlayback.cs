/*
 * Drives a time-window view over a SignalHistory, moving a selected start time and duration and
 * announcing each move through SelectedTimeOrDurationChanged. Seek, Rewind and FastForwardToEnd
 * move the window directly, while playback runs on a background thread that steps the window every
 * PlaybackInterval seconds until it reaches a range end or a shared ManualResetEvent is signalled.
 * SetSource must supply the history and options before any navigation, since those members read
 * them without null checks. Forward playback also builds a sound player over the enabled
 * microphone channels and disposes it when the loop ends. The selection can be written to and read
 * back from a binary stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using Velbebex.Collections.Generic;
using Velbebex.Numerics;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze
{
    public class SelectedTimeOrDurationChangedEventArgs : EventArgs
    {
        #region Fields

        private readonly double duration;
        private readonly double time;

        #endregion

        #region Constructors

        public SelectedTimeOrDurationChangedEventArgs(double time, double duration)
        {
            this.duration = duration;
            this.time = time;
        }

        #endregion

        #region Properties

        public double Duration
        {
            get { return duration; }
        }

        public double Time
        {
            get { return time; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes Duration then Time; a null selection is written as two NaN values so that Load
        /// can hand back null.
        /// </summary>
        public static void Save(BinaryWriter writer, SelectedTimeOrDurationChangedEventArgs e)
        {
            if (e != null)
            {
                writer.Write(e.Duration);
                writer.Write(e.Time);
            }
            else
            {
                writer.Write(double.NaN);
                writer.Write(double.NaN);
            }
        }

        /// <summary>
        /// Reads in the order Save wrote, duration first, so the constructor gets its (time,
        /// duration) arguments swapped back into place; a NaN in either value or a truncated stream
        /// yields null instead of throwing.
        /// </summary>
        public static SelectedTimeOrDurationChangedEventArgs Load(BinaryReader reader)
        {
            double value = default(double);
            try
            {
                var duration = reader.ReadDouble();
                value = reader.ReadDouble();
                if (double.IsNaN(duration) || double.IsNaN(value)) return null;
                return new SelectedTimeOrDurationChangedEventArgs(value, duration);
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }

        #endregion
    }

    /// <summary>
    /// A <see cref="SignalHistory"/> signals viewer.
    /// </summary>
    public class SignalHistoryPlayback : IDisposable
    {
        #region Fields
        /// <summary>
        /// Seconds between playback steps; the wait loops turn it into a 250 ms tick.
        /// </summary>
        public const double PlaybackInterval = 0.25;
        private readonly ManualResetEvent manualResetEvent;
        private readonly VibrationSettings vibrationSettings;
        /// <summary>
        /// Volatile because the playback thread writes it and the caller's thread reads it in
        /// IfPlayingForwardsThenStopAndImmediatelyPlayAgain.
        /// </summary>
        private volatile bool playingForwards;
        private SignalHistory signalHistory;
        private double scanStartSeconds;
        private Thread playBackThread;
        private AdvancedOptions advancedOptions;
        private ISignalHistorySoundPlayer soundPlayer;
        private bool functionGeneratorActive;
        private bool disposed;
        private SelectedTimeOrDurationChangedEventArgs currentSelection;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new <see cref="SignalHistoryPlayback"/> from the specified parameters.
        /// </summary>
        public SignalHistoryPlayback(VibrationSettings vibrationSettings)
        {
            manualResetEvent = new ManualResetEvent(false);
            playingForwards = true;
            this.vibrationSettings = vibrationSettings;
            soundPlayer = new NullSignalHistorySoundPlayer();

            vibrationSettings.AddFunctionGeneratorListener(state => functionGeneratorActive = state.Active && !state.Muted);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the selected time or time range has changed.
        /// </summary>
        public event EventHandler<SelectedTimeOrDurationChangedEventArgs> SelectedTimeOrDurationChanged;

        #endregion

        #region Properties

        public bool Playing
        {
            // True only while a started thread has not yet finished, so it turns false on its own
            // once a loop runs out of range.
            get { return playBackThread != null && playBackThread.IsAlive; }
        }

        public SelectedTimeOrDurationChangedEventArgs CurrentSelection
        {
            get { return currentSelection; }
            private set { currentSelection = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rewinds to the beginning of the current record.
        /// </summary>
        public void Rewind()
        {
            StopPlayback();
            // Range may have no value, and then the position is left untouched.
            if (signalHistory.Range.HasValue)
            {
                scanStartSeconds = signalHistory.Range.Value.Start;
                ScrollData(scanStartSeconds);
            }
        }

        /// <summary>
        /// Fast forwards to the end of the current record.
        /// </summary>
        public void FastForwardToEnd()
        {
            StopPlayback();
            // Places the window so that it ends exactly at the record end, e.g. End 60 and
            // ScanTime 10 gives a start of 50.
            scanStartSeconds = signalHistory.RangeX.End - advancedOptions.ScanTime;
            ScrollData(scanStartSeconds);
        }

        /// <summary>
        /// Seek to the specified amount of time forwards or backwards in the record.
        /// </summary>
        /// <param name="value">The amount of time to seek forwards or backwards in the record. A negative value seeks backwards.
        /// </param>
        public void Seek(double value)
        {
            // The argument counts granularity steps, so the seconds moved are value times
            // MaximumPlaybackBarGranularity; moves landing at or past End or before Start are
            // dropped whole, not clamped.
            value *= AdvancedOptions.MaximumPlaybackBarGranularity;
            if (scanStartSeconds + value >= signalHistory.RangeX.End)
            {
                return;
            }
            if (scanStartSeconds + value < signalHistory.RangeX.Start)
            {
                return;
            }
            ScrollData(scanStartSeconds + value);
        }

        public void ScrollData(double time, double duration)
        {
            // The selection is stored before handlers run so that any handler reading
            // CurrentSelection sees the new value; during playback handlers run on the playback
            // thread.
            CurrentSelection = new SelectedTimeOrDurationChangedEventArgs(time, duration);
            scanStartSeconds = time;
            // Copied into a local so that the null check and the call see the same delegate even
            // if a subscriber detaches on another thread.
            var handler = SelectedTimeOrDurationChanged;
            if (handler != null)
            {
                handler(this, CurrentSelection);
            }
        }

        public void ScrollData(double time)
        {
            ScrollData(time, advancedOptions.ScanTime);
        }

        /// <summary>
        /// Plays the record in reverse.
        /// </summary>
        public void ThreadedPlayBackwards()
        {
            ThreadedPlay(PlayBackwards);
        }

        /// <summary>
        /// Plays the record forwards.
        /// </summary>
        public void ThreadedPlayForward()
        {
            ThreadedPlay(PlayForwards);
        }

        private void ThreadedPlay(ThreadStart start)
        {
            StopPlayback();
            playBackThread = new Thread(start)
            {
                Name = "Thread - " + "Signal History Playback"
            };
            // Must follow StopPlayback, which leaves the event signalled; without the Reset the
            // new thread's first wait would return true at once and end playback.
            manualResetEvent.Reset();
            playBackThread.Start();
        }

        public void StopPlayback()
        {
            // Signalling wakes the thread from its wait so Join returns within about one tick;
            // calling this from the playback thread itself, for example from an event handler,
            // would make it join itself and block.
            manualResetEvent.Set();
            // Reads the field once so that the null check and the Join act on the same thread
            // object.
            var playBackThread = this.playBackThread;
            if (playBackThread == null) return;
            playBackThread.Join();
            this.playBackThread = null;
        }

        public void IfPlayingForwardsThenStopAndImmediatelyPlayAgain()
        {
            if (playingForwards)
            {
                // Restarting makes PlayForwards take a fresh section and sound player starting at
                // the current position.
                if (Playing)
                {
                    StopPlayback();
                    ThreadedPlayForward();
                }
            }
        }

        private void PlayBackwards()
        {
            playingForwards = false;
            var start = signalHistory.RangeX.Start;
            // Steps backwards until the start drops below the range start; the last window drawn
            // is therefore the one at or just above Start.
            while (scanStartSeconds >= start)
            {
                var time = Environment.TickCount;

                ScrollData(scanStartSeconds, advancedOptions.ScanTime);

                // Waits out the rest of the tick: if ScrollData took 40 ms the wait is 210 ms, and
                // it is never below 1 ms; a true result means the event was set and playback
                // stops.
                if (manualResetEvent.WaitOne((int)Math.Max(1, PlaybackInterval * 1000 - (Environment.TickCount - time)), false))
                {
                    break;
                }

                scanStartSeconds -= AdvancedOptions.MaximumPlaybackBarGranularity;
            }
        }

        internal void SetSource(SignalHistory history, AdvancedOptions options)
        {
            signalHistory = history;
            advancedOptions = options;
        }

        private void PlayForwards()
        {
            // Nothing plays when there is no history or no first sparse signal value.
            if (signalHistory == null || (signalHistory.Signals.FirstSparseValueOrDefault() == null)) return;
            var stopped = false;
            var range = signalHistory.RangeX;
            var maxTime = range.End;
            // Covers the rest of the record but never less than one second, e.g. maxTime 10 and
            // start 9.5 asks for 1 second.
            var duration = Math.Max(maxTime - scanStartSeconds, 1);
            double sectionStart, sectionEnd;
            var section = signalHistory.SubSignalSectionAtTime(scanStartSeconds, duration, false, out sectionStart, out sectionEnd, (char)ConstantProvider.ith(105));
            if (section == null || section.Length == 0) return;
            var signals = section.Clone(false);

            playingForwards = true;
            // Enabled microphone indexes pick channels out of the cloned section, so audio follows
            // the same start time as the view.
            var micChannels = signalHistory.GetEnabledMicChannelIndexes().Select(index => signals[(int)index]).ToList();

            if (micChannels.Count > 0)
            {
                var highestPeakLevel = signalHistory.GetPeakTotalMicrophoneIntensity();

                // Built only when there are microphone channels, scaled against the history's peak
                // total microphone intensity; otherwise the null player stands in.
                soundPlayer = new SignalHistorySoundPlayer(micChannels.ToList(), ConstantProvider.ith(396), highestPeakLevel);
            }
            else
            {
                soundPlayer = new NullSignalHistorySoundPlayer();
            }
            try
            {
                while (scanStartSeconds < maxTime)
                {
                    var stopWatch = Environment.TickCount;

                    ScrollData(scanStartSeconds, advancedOptions.ScanTime);

                    stopped = manualResetEvent.WaitOne((int)Math.Max(1, PlaybackInterval * 1000 - (Environment.TickCount - stopWatch)), false);
                    if (stopped)
                    {
                        break;
                    }

                    // Clamped to maxTime, so the loop ends on the next check once the end is
                    // reached.
                    scanStartSeconds = Math.Min(scanStartSeconds + AdvancedOptions.MaximumPlaybackBarGranularity, maxTime);
                }
            }
            finally
            {
                // Runs even when a handler throws, so the sound player is released whenever the
                // loop ends.
                soundPlayer.Dispose();
            }
            // Only a run that reached the end moves the view to the last full window; a stopped
            // run keeps its position.
            if (!stopped)
            {
                range = signalHistory.RangeX;
                var min = range.End - advancedOptions.ScanTime;
                scanStartSeconds = Math.Max(min, 1);
                ScrollData(scanStartSeconds);
            }
        }

        public void ClearCurrentSelection()
        {
            CurrentSelection = null;
        }

        #region IDisposable

        /// <summary>
        /// Disposes all the resources being used by this structure.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed because the instance has no finalizer work left once it
            // is disposed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes all the resources being used by this structure.
        /// </summary>
        /// <param name="disposing">If <b>true</b> this method has been called by a user; if <b>false</b> through the finalizer.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!disposed)
            {
                disposed = true;
                if (disposing)
                {
                    // Playback stops before the event is disposed, because the playback thread
                    // waits on that event.
                    StopPlayback();
                    if (manualResetEvent != null)
                    {
                        manualResetEvent.Dispose();
                    }
                    if (soundPlayer != null)
                    {
                        soundPlayer.Dispose();
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
