/*
 * Moves a playback position through a loaded signal history and announces each new position
 * through SelectedTimeOrDurationChanged as a time plus the scan-time duration.
 * `SignalHistory(data, options)` must be called before any seek, rewind or play, because those
 * read the history and options without checking for null. Forward and backward play each run on a
 * background thread that advances the position in 0.25 steps. Each step waits on a shared
 * ManualResetEvent that StopPlayback sets and then joins. Forward play also builds a sound player
 * from the enabled microphone channels and disposes it when its loop ends.
 */
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Numerics;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using BrivaVik.Signals;
using System;
using System.Linq;
using System.Threading;

namespace NoiseVibrationHarshness.Gui.FrequencyTrackerBasic
{
    public class SignalHistoryPlayback : IDisposable
    {
        /// <summary>
        /// Step size in history time units; each play step moves the position by this amount.
        /// </summary>
        public const double PlaybackInterval = 0.25;

        /// <summary>
        /// Milliseconds each play step lasts, so one 0.25 step is spread over 250 ms.
        /// </summary>
        private const double PlayBackDelay = PlaybackInterval * 1000;

        /// <summary>
        /// Manual reset, so once StopPlayback sets it, it stays set until RepeatThread resets it
        /// for the next thread.
        /// </summary>
        private readonly ManualResetEvent m_EventHandleForPlaybackStop;
        private readonly VibrationSettings m_VibrationSettings;
        /// <summary>
        /// Written by the playback thread and read by the caller thread in
        /// IfPlayingForwardsThenStopAndImmediatelyPlayAgain, hence volatile.
        /// </summary>
        private volatile bool m_PlayForwards;
        private SignalHistory m_SignalHistory;
        /// <summary>
        /// Shared without a lock between the caller thread (seek, rewind, scroll) and the playback
        /// thread, which reads and advances it every step.
        /// </summary>
        private double m_CurrentTime;
        private Thread m_PlayBackThread;
        private AdvancedOptions m_AdvancedOptions;
        private ISignalHistorySoundPlayer m_SoundPlayer;
        private bool m_FunctionGeneratorIsActive;
        private bool m_disposed;

        private SelectedTimeOrDurationChangedEventArgs m_CurrentSelection;

        public event EventHandler<SelectedTimeOrDurationChangedEventArgs> SelectedTimeOrDurationChanged;

        public SignalHistoryPlayback(VibrationSettings vibrationSettings)
        {
            m_EventHandleForPlaybackStop = new ManualResetEvent(false);
            m_PlayForwards = true;
            m_VibrationSettings = vibrationSettings;
            vibrationSettings.AddFunctionGeneratorListener(FunctionGeneratorStateChanged);

            //  Create a null sound player for now, it is only created if there are sound channels.
            m_SoundPlayer = new NullSignalHistorySoundPlayer();
        }

        /// <summary>
        ///     Gets a value indicating whether the signal history playback is currently playing.
        /// </summary>
        public bool Playing
        {
            // False when no thread was ever started, after StopPlayback clears it, or once a
            // routine has returned on its own.
            get { return m_PlayBackThread?.IsAlive == true; }
        }

        public SelectedTimeOrDurationChangedEventArgs CurrentSelection
        {
            get { return m_CurrentSelection; }
            private set { m_CurrentSelection = value; }
        }

        /// <summary>
        /// Stops first so a running thread cannot overwrite the position just set; if the history
        /// has no range, the position is left alone.
        /// </summary>
        public void Rewind()
        {
            StopPlayback();
            if (m_SignalHistory.Range.HasValue)
            {
                m_CurrentTime = m_SignalHistory.Range.Value.Start;
                ScrollData(m_CurrentTime);
            }
        }

        public void FastForwardToEnd()
        {
            StopPlayback();
            var currentRange = m_SignalHistory.RangeX;
            // Places the last scan-time window flush with the end, e.g. End 10 and ScanTime 2 give
            // 8.
            m_CurrentTime = currentRange.End - m_AdvancedOptions.ScanTime;
            ScrollData(m_CurrentTime);
        }

        /// <summary>
        /// The value counts play steps, e.g. 4 moves by 1.0; a target before Start or at/after End
        /// is ignored, and a running thread continues from the new position.
        /// </summary>
        public void Seek(double value)
        {
            var durationToSeek = value * PlaybackInterval;
            if (m_CurrentTime + durationToSeek < m_SignalHistory.RangeX.Start)
            {
                return;
            }

            if (m_CurrentTime + durationToSeek >= m_SignalHistory.RangeX.End)
            {
                return;
            }
            ScrollData(m_CurrentTime + durationToSeek);
        }

        /// <summary>
        ///     Scrolls the data in the displays
        /// </summary>
        public void ScrollData(double time, double duration)
        {
            // The selection is stored before the event fires so handlers reading CurrentSelection
            // see the new one; during play this runs, and the event is raised, on the playback
            // thread.
            CurrentSelection = new SelectedTimeOrDurationChangedEventArgs(time, duration);
            m_CurrentTime = time;
            SelectedTimeOrDurationChanged?.Invoke(this, CurrentSelection);
        }

        /// <summary>
        ///     Scrolls the data in the displays
        /// </summary>
        public void ScrollData(double time)
        {
            ScrollData(time, m_AdvancedOptions.ScanTime);
        }

        public void ThreadedPlayBackwards()
        {
            RepeatThread(PlayBackwardsThreadRoutine);
        }

        public void ThreadedPlayForward()
        {
            RepeatThread(PlayForwardsThreadRoutine);
        }

        public void StopPlayback()
        {
            // Wakes the thread out of WaitOne, then Join waits for it to exit; calling this from a
            // SelectedTimeOrDurationChanged handler during play would make the playback thread
            // wait on itself.
            m_EventHandleForPlaybackStop.Set();
            //  This blocks for longer if playing becomes true when caught off guard between
            //    calls to WaitOne.
            m_PlayBackThread?.Join();
            m_PlayBackThread = null;
        }

        public void IfPlayingForwardsThenStopAndImmediatelyPlayAgain()
        {
            // Restarting recomputes the end time and audio from the current history, which a
            // running forward thread captured only once at its start.
            if (m_PlayForwards && Playing)
            {
                StopPlayback();
                ThreadedPlayForward();
            }
        }

        public void ClearCurrentSelection()
        {
            CurrentSelection = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void RepeatThread(ThreadStart threadRoutine)
        {
            // The old thread must be stopped before Reset; resetting first would let it miss the
            // stop signal, and not resetting would end the new thread at its first wait.
            StopPlayback();
            m_EventHandleForPlaybackStop.Reset();
            m_PlayBackThread = new Thread(threadRoutine) { Name = "Frequency Tracker Basic Playback" };
            m_PlayBackThread.Start();
        }

        private void FunctionGeneratorStateChanged(FunctionGeneratorState newState)
        {
            m_FunctionGeneratorIsActive = newState.Active && !newState.Muted;
        }

        private void PlayForwardsThreadRoutine()
        {
            // Local copy so a later SignalHistory call cannot swap the history under a running
            // loop.
            var signalHistory = m_SignalHistory;
            if ((signalHistory == null) || signalHistory.Signals.FirstSparseValueOrDefault() == null)
            {
                return;
            }

            var stopRequested = false;
            var range = signalHistory.RangeX;
            var endTime = range.End;
            // Everything from the current position to the end is taken, clamped at 0 when the
            // position is past the end.
            var duration = Math.Max(endTime - m_CurrentTime, 0);
            SparseArray<SignalF> signalBuffer = signalHistory.SubSignalSectionAtTime(m_CurrentTime, duration, clone: false, start: out _, end: out _);
            if (signalBuffer == null || signalBuffer.Length == 0)
                return;

            var playbackScope = signalBuffer.Clone(false);
            m_PlayForwards = true;
            // Picks the enabled microphone channels out of that section, so audio starts at the
            // current position rather than at the start of the history.
            var audioEnabledChannels = signalHistory.GetEnabledMicChannelIndexes().Select(i => playbackScope[(int)i]).ToList();
            var audioSignals = audioEnabledChannels.ToList();
            var peakIntensity = signalHistory.GetPeakTotalMicrophoneIntensity();
            if (audioEnabledChannels.Count > 0)
            {
                m_SoundPlayer = new SignalHistorySoundPlayer(audioSignals, PlayBackPlayer.AudioPlaybackSampleRate, peakIntensity);
            }
            else
            {
                m_SoundPlayer = new NullSignalHistorySoundPlayer();
            }

            try
            {
                while (m_CurrentTime < endTime)
                {
                    var start = Environment.TickCount;
                    ScrollData(m_CurrentTime, m_AdvancedOptions.ScanTime);
                    // Waits out the rest of the 250 ms after subtracting the time spent in
                    // ScrollData, e.g. handlers taking 100 ms leave a 150 ms wait; overrunning
                    // gives 0.
                    stopRequested = m_EventHandleForPlaybackStop.WaitOne((int)Math.Max(0, PlayBackDelay - (Environment.TickCount - start)));
                    if (stopRequested)
                    {
                        break;
                    }

                    // Clamped so the final step lands exactly on endTime, which ends the loop
                    // without scrolling there.
                    m_CurrentTime = Math.Min(m_CurrentTime + PlaybackInterval, endTime);
                }
            }
            finally
            {
                // Sound stops whether the loop finished, was stopped or threw.
                m_SoundPlayer.Dispose();
            }

            if (!stopRequested)
            {
                var rx = signalHistory.RangeX;
                // After a natural finish, snaps to the last full window, e.g. End 10 and ScanTime
                // 2 give 8, or 0 if ScanTime exceeds End.
                m_CurrentTime = Math.Max((rx.End - m_AdvancedOptions.ScanTime), 0);
                ScrollData(m_CurrentTime);
            }
        }

        private void PlayBackwardsThreadRoutine()
        {
            m_PlayForwards = false;
            var min = m_SignalHistory.RangeX.Start;
            // Plays without sound; e.g. Start 0 and position 0.6 show 0.6, 0.35 and 0.1, then exit
            // with the position at -0.15.
            while (m_CurrentTime >= min)
            {
                var start = Environment.TickCount;
                ScrollData(m_CurrentTime, m_AdvancedOptions.ScanTime);
                if (m_EventHandleForPlaybackStop.WaitOne((int)Math.Max(0, PlayBackDelay - (Environment.TickCount - start))))
                {
                    break;
                }
                m_CurrentTime -= PlaybackInterval;
            }
        }

        /// <summary>
        ///     Sets the signal history.
        /// </summary>
        /// <param name="data">The signal history.</param>
        /// <param name="advancedOptions"> The advanced options scan time</param>
        internal void SignalHistory(SignalHistory data, AdvancedOptions advancedOptions)
        {
            // Options are read at every play step, so a swap takes effect mid-play; a running
            // forward thread keeps its own history copy.
            m_SignalHistory = data;
            m_AdvancedOptions = advancedOptions;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;
            if (!disposing)
            {
                return;
            }

            // The thread is stopped before the event it waits on is disposed.
            StopPlayback();
            m_EventHandleForPlaybackStop?.Dispose();
            m_SoundPlayer?.Dispose();
        }
    }
}
