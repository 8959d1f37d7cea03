/*
 * Mixes several sampled signals into one 16-bit sample buffer at a playback rate, then starts
 * playback through an audio instance resolved from the IoC container. The player keeps the
 * instance only if playback started, and releases it on Dispose or in the finalizer.
 * GenerateSoundData resamples each signal onto a shared output grid long enough for the longest
 * signal, using linear interpolation, sums the results, and scales them so that the prefiltered
 * peak maps to 32767.
 */
using MelnoZa.Common.Interfaces;
using Velbebex;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze
{
    public class SignalHistorySoundPlayer : ISignalHistorySoundPlayer, IDisposable
    {
        private readonly INAudio naudio;
        private bool disposed;

        /// <summary>
        /// A null or empty list leaves naudio null, so nothing plays and disposal has nothing to
        /// release.
        /// </summary>
        public SignalHistorySoundPlayer(List<SignalF> signals, int playbackSampleRate, double prefilteredPeakIntensity)
        {
            this.naudio = null;
            if (signals != null)
            {
                if (signals.Count != 0)
                {
                    short[] soundData = GenerateSoundData(signals, playbackSampleRate, prefilteredPeakIntensity);
                    INAudio naudio = SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance;
                    try
                    {
                        if (naudio.PlayAudio(soundData, soundData.Length, playbackSampleRate))
                        {
                            this.naudio = naudio;
                        }
                    }
                    finally
                    {
                        // If PlayAudio returns false or throws, the field never takes the
                        // instance, and it is disposed here instead of leaking.
                        if (this.naudio != naudio)
                        {
                            naudio.Dispose();
                        }
                    }
                }
            }
        }

        ~SignalHistorySoundPlayer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The audio instance is released whether the call comes from Dispose or from the
        /// finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }
            INAudio naudio = this.naudio;
            if (naudio != null)
            {
                naudio.Dispose();
            }
            this.disposed = true;
        }

        private static short[] GenerateSoundData(List<SignalF> originalSignals, int playbackSampleRate, double prefilteredPeakIntensity)
        {
            // Each signal's length is Data.Length * ScaleX; the longest one sets the buffer size.
            // For example, 1000 points at ScaleX 0.001 give 1.0, which at 44100 Hz becomes 44100
            // samples.
            int sampleCount = (int)Math.Ceiling(originalSignals.Max(p => (p == null || p.Data == null) ? 0 : p.Data.Length * p.ScaleX) * playbackSampleRate);
            float[] samples = new float[sampleCount];
            foreach (SignalF signalF in originalSignals)
            {
                if (signalF == null || signalF.Data == null)
                {
                    continue;
                }
                float[] data = signalF.Data;
                // This is the distance in source indexes per output sample. With ScaleX 0.001 at
                // 44100 Hz it is about 0.0227, so each source point spans roughly 44 output
                // samples.
                double step = 1.0 / signalF.ScaleX / playbackSampleRate;
                int length = data.Length;
                for (int sampleIndex = 0; sampleIndex < sampleCount; sampleIndex++)
                {
                    double position = sampleIndex * step;
                    double wholePart = Math.Floor(position);
                    double fraction = position - wholePart;
                    double remainder = 1.0 - fraction;
                    int lowerIndex = (int)wholePart;
                    int upperIndex = lowerIndex + 1;
                    // Neighbors outside the data count as 0, so a shorter signal is padded with
                    // silence and its last point fades toward zero.
                    double lowerValue = ((lowerIndex >= 0) && (lowerIndex < length)) ? data[lowerIndex] : 0.0;
                    double upperValue = ((upperIndex >= 0) && (upperIndex < length)) ? data[upperIndex] : 0.0;
                    // At position 2.25 this gives 0.75 * data[2] + 0.25 * data[3].
                    double interpolated = (lowerValue * remainder) + (upperValue * fraction);
                    samples[sampleIndex] += (float)interpolated;
                }
            }
            // A summed sample equal to prefilteredPeakIntensity becomes 32767 after scaling.
            double scale = 32767.0 / prefilteredPeakIntensity;
            short[] numArray = new short[sampleCount];
            for (int index = 0; index < sampleCount; index++)
            {
                double value = samples[index] * scale;
                numArray[index] = (short)Math.Round(value);
            }
            return numArray;
        }
    }
}
