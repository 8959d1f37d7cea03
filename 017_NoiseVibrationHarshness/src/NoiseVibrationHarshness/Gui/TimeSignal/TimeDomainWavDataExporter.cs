/*
 * Writes one channel of the current time selection as a 16-bit WAV file. CreateFile cuts the
 * selection from the signal history and picks the signal of the configured channel tag. It runs
 * that signal through AudioTools: conversion to floating-point samples, resampling from the
 * recorded rate to the history's audio export rate, normalisation, and conversion to 16-bit
 * samples. The file is created only after every step and cancellation check has passed, and it is
 * written through an audio instance resolved from SimpleIoC.
 */
using NoiseVibrationHarshness.Settings;
using Velbebex;
using NoiseVibrationHarshness.Gui.FrequencyTrackerBasic;
using BrivaVik.Signals;
using System.IO;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.Gui.TimeSignal
{
    public class TimeDomainWavDataExporter : TimeDomainDataExporterBase
    {
        private readonly ChannelTag channelTag;

        public TimeDomainWavDataExporter(InterfaceManager interfaceManager, VibrationSettings vibrationSettings, ChannelTag channelTag) : base(interfaceManager, vibrationSettings)
        {
            this.channelTag = channelTag;
        }

        public override string FileExtension => ".wav";

        public override void CreateFile(string filename, Action<string> writeSubMessage, CancellationToken cancellationToken)
        {
            var selection = InterfaceManager.CurrentSelection;

            var selectedHistory = InterfaceManager.SignalHistory;
            var selectedSignals = selectedHistory.SubSignalSectionAtTime(
                selection.Time,
                selection.Duration,
                false,
                out _, out _);

            // Empty channels stay null, so the array position still matches the channel index
            // looked up below.
            var signals = selectedSignals.Select(s => s == null ? null! : new SignalS(s)).ToArray();

            cancellationToken.ThrowIfCancellationRequested();

            var channel = VibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelTag(channelTag);
            var signalToExport = signals[(int)channel];
            if (signalToExport == null)
                throw new InvalidOperationException($"No signal recorded for channel {channelTag} in the current selection.");

            // ScaleX is the time between samples, so its reciprocal is the recorded rate; for
            // example, ScaleX 0.0001 gives targetHz 10000.
            var currentHz = signalToExport.ScaleX;
            var targetHz = 1.0 / currentHz;

            var sampleRate = selectedHistory.SampleRateInHzForAudioExports;
            var destinationHz = (double)sampleRate;

            var audioDataFloat = AudioTools.ToFloatingPointSamplesArray(signalToExport);

            cancellationToken.ThrowIfCancellationRequested();

            var performBasicAudioResampling =
                AudioTools.PerformBasicAudioResampling(audioDataFloat, targetHz, destinationHz);

            cancellationToken.ThrowIfCancellationRequested();

            var normalizeFloatingPointAudio = AudioTools.NormalizeFloatingPointAudio(performBasicAudioResampling);

            cancellationToken.ThrowIfCancellationRequested();

            var audioDataInt = AudioTools.ConvertFloatingPointSamplesTo16BitSamples(normalizeFloatingPointAudio);

            cancellationToken.ThrowIfCancellationRequested();

            var createInstance = SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance;

            // File.Create replaces any existing file with that name, and the using statement
            // disposes the stream after the save.
            using var fileStream = File.Create(filename);

            createInstance.SaveAudioToWav(fileStream, audioDataInt, audioDataInt.Length, sampleRate);
        }
    }
}
