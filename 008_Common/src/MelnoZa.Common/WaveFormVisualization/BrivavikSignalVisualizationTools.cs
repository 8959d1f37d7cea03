/*
 * Writes a signal out as a mono 16-bit WAV file or stream. The samples become a short array, and
 * the sample rate comes from the signal's X scale. The three Conditional("DEBUG") viewer helpers
 * are still declared, but calls to them are removed from builds that do not define DEBUG.
 */
using System;
using System.Diagnostics;
using System.IO;
using Velbebex.Collections.Generic;
using BrivaVik.Signals;

namespace MelnoZa.Common.WaveFormVisualization
{
    public static class BrivavikSignalVisualizationTools
    {
        [Conditional("DEBUG")]
        public static void ShowSignalInSonicVisualizerApplication(this SignalS signal, string filenameWithoutPath = "")
        {
        }

        [Conditional("DEBUG")]
        public static void OpenFileInSonicVisualizerApplication(string filename)
        {
        }

        [Conditional("DEBUG")]
        public static void LaunchAudioVisualizerWebSite()
        {
        }

        public static void SaveSignalToMonoWavFile(this SignalS signal, string filename)
        {
            using FileStream outputSteam = new FileStream(filename, FileMode.Create, FileAccess.Write);
            SaveSignalToMonoWavStream(signal, outputSteam);
        }

        public static void SaveSignalToMonoWavStream(this SignalS signal, Stream outputStream)
        {
            short[] remapped16BitSamplesSignal = ToInt16SamplesArray(signal);
            // The rate is 1000 divided by ScaleX, rounded; for example, a ScaleX of 0.05 gives
            // 20000.
            int sampleRate = (int)Math.Round(1000 / signal.ScaleX);
            MelnoZa.Common.Audio.NAudio naudio = new MelnoZa.Common.Audio.NAudio();
            naudio.SaveAudioToWav(outputStream, remapped16BitSamplesSignal, remapped16BitSamplesSignal.Length, sampleRate);
        }

        public static short[] ToInt16SamplesArray(this SignalS signalS)
        {
            // A null signal or null Data produces an empty array, so the WAV is written with zero
            // samples.
            return signalS?.Data == null
                ? Array.Empty<short>()
                : signalS.Data.Copy();
        }
    }
}
