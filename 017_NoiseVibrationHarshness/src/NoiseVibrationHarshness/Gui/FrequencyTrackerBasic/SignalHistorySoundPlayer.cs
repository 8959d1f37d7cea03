/*
 * Mixes several signals into one 16-bit sample buffer by resampling each one to the playback rate
 * with linear interpolation, summing them and scaling by 60 over the given peak intensity. It then
 * hands the buffer to an audio player resolved through SimpleIoC. The player is kept only if
 * PlayAudio reports success and is released on Dispose or finalization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using Velbebex;
using Velbebex.Collections.Generic.SparseArrayTools;
using Velbebex.Numerics;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui.FrequencyTrackerBasic
{
    public class SignalHistorySoundPlayer :
        ISignalHistorySoundPlayer, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Stays null when there are no signals or PlayAudio did not succeed, so Dispose has
        /// nothing to release.
        /// </summary>
        private readonly INAudio m_Player;

        public SignalHistorySoundPlayer(List<SignalF> signals, int playbackSampleRate, double prefilteredPeakIntensity)
        {
            m_Player = null;
            if (signals != null && signals.Count != 0)
            {
                var data = CreateSoundDataFromSignalsLinearInterpolation(signals, playbackSampleRate, prefilteredPeakIntensity);
                var player = SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance;
                try
                {
                    if (player.PlayAudio(data, data.Length, playbackSampleRate))
                    {
                        m_Player = player;
                    }
                }
                finally
                {
                    // Disposes the player on a false return and on an exception alike, since only
                    // an adopted player is equal to m_Player.
                    if (!ReferenceEquals(m_Player, player))
                    {
                        ((IDisposable)player).Dispose();
                    }
                }
            }
        }

        ~SignalHistorySoundPlayer()
        {
            Dispose(false);
        }

        #endregion
        #region Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated calls harmless; the playback thread's finally and the owner's
        /// Dispose may both reach here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_disposed)
            {
                return;
            }

            m_Player?.Dispose();
            m_disposed = true;
        }

        private bool m_disposed;

        private static short[] CreateSoundDataFromSignalsLinearInterpolation(List<SignalF> signals, int playbackSampleRate, double prefilteredPeakIntensity)
        {
            var scaleAdjust = 60.0;
            // Output length is the longest signal's duration (sample count times ScaleX) times the
            // rate, rounded up; 1 s of data at 8000 Hz gives 8000 samples.
            var rangeOfTime = (int)Math.Ceiling(signals.Max(s => s.Data.Length * s.ScaleX) * playbackSampleRate);
            var floats = new float[rangeOfTime];

            foreach (var sig in signals)
            {
                if (sig?.Data != null)
                {
                    var data = sig.Data;
                    var lengthSetup = data.Length;
                    // Input samples per output sample, e.g. ScaleX 0.0001 (10 kHz input) at 8000
                    // Hz gives 1.25.
                    var timeIndex = 1.0 / sig.ScaleX / playbackSampleRate;

                    double x = 0;
                    var yInt = 0;
                    while (x < rangeOfTime)
                    {
                        // With 1.25, output index 3 maps to input 3.75, giving 0.25·data[3] +
                        // 0.75·data[4]; neighbours past the end count as 0, so shorter signals add
                        // silence.
                        var indexOfTimesSampleRate = x * timeIndex;
                        var whole = Math.Floor(indexOfTimesSampleRate);

                        var part = indexOfTimesSampleRate - whole;

                        var firstY = (int)whole;
                        var secondY = firstY + 1;

                        var ratioOfWhole = 1.0 - part;

                        var firstIntensity = (firstY >= 0 && firstY < lengthSetup) ? data[firstY] : 0.0;
                        var secondIntensity = (secondY >= 0 && secondY < lengthSetup) ? data[secondY] : 0.0;

                        var value = firstIntensity * ratioOfWhole + secondIntensity * part;

                        // Signals are summed in float before any scaling, so the mix is a plain
                        // sum of channels.
                        floats[yInt] += (float)value;
                        yInt++;
                        x += 1;
                    }
                }
            }

            // A peak of 0.5 gives a scaler of 120, so a mixed value of 0.5 becomes 60.
            var scaler = scaleAdjust / prefilteredPeakIntensity;
            var data2 = new short[rangeOfTime];
            var y2 = 0;
            while (y2 < rangeOfTime)
            {
                var value = floats[y2] * scaler;
                // Math.Round rounds halves to the nearest even value before the cast to short.
                data2[y2] = (short)Math.Round(value);
                y2++;
            }

            return data2;
        }

        #endregion
    }
}
