/*
 * Writes one channel of the current selection as a 16-bit WAV file. It takes the selected section
 * of the shared signal history and picks the channel mapped from the configured channel tag. The
 * samples are converted to floats, resampled from the signal's own rate to the history's audio
 * export rate, normalized, converted to 16-bit and saved through an audio instance resolved from
 * the IoC container. Cancellation is checked between stages, all before the file is opened.
 */
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.Gui.RecordAndAnalyze;
using NoiseVibrationHarshness.History;
using NoiseVibrationHarshness.Settings;
using Velbebex.Collections.Generic;
using BrivaVik.Signals;
using System;
using System.Linq;
using System.Resources;
using System.Threading;

namespace NoiseVibrationHarshness.DataRangeExporter
{
	/// <summary>
	/// Class to export a .WAV file of one channel of the selected NVH data range.
	/// </summary>
	public class WavDataRangeExporter : DataRangeExporterBase
	{
		/// <summary>
		/// Mapped to a scope channel index through the channel configuration when the file is
		/// created.
		/// </summary>
		private ChannelTag channelTag;

		public WavDataRangeExporter(InterfaceManager interfaceManager, VibrationSettings vibrationSettings, ChannelTag channelTag) : base(interfaceManager, vibrationSettings)
		{
			this.channelTag = channelTag;
		}

		public override string FileExtension
		{
			get
			{
				// Returned without a leading dot.
				return "wav";
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when no selection exists.
		/// </summary>
		public override void CreateFile(string filename, Action<string> writeSubMessage, CancellationToken cancellationToken)
		{
			var selection = InterfaceManager.CurrentSelection;
			if (selection == null)
				throw new InvalidOperationException("Trying to get SubSignalSection at null TimeSelection");

			var time = selection.Time;
			var duration = selection.Duration;
			History.SignalHistory history = InterfaceManager.SignalHistory;

			var signals = history.SubSignalSectionAtTime(time, duration, false, out _, out _);
            cancellationToken.ThrowIfCancellationRequested();

            ScopeChannelIndex channel_index = VibrationSettings.ChannelsConfiguration.GetChannelIndexFromChannelTag(channelTag);
			SignalS signal = signals[(int)channel_index] is { } section ? new SignalS(section) : null; // a channel nothing was recorded on gives an empty file

			// The sample period comes from the signal's X scale. For example, ScaleX 0.0001 gives
			// sampleHz 10000. With no signal, the export rate itself is used, so input and output
			// rates match.
			double sampleSeconds = signal?.ScaleX ?? 1.0 / history.SampleRateInHzForAudioExports;
			double sampleHz = 1.0 / sampleSeconds;

            var sampleRateInHz = history.SampleRateInHzForAudioExports;
			double sampleRateInHzDouble = sampleRateInHz;


			float[] floatingPointSamples = AudioTools.ToFloatingPointSamplesArray(signal);
            cancellationToken.ThrowIfCancellationRequested();

            float[] resampledFloatingPointSamples = AudioTools.PerformBasicAudioResampling(floatingPointSamples, sampleHz, sampleRateInHzDouble);
			cancellationToken.ThrowIfCancellationRequested();

            float[] normalizedResampledFloatingPointSamples = AudioTools.NormalizeFloatingPointAudio(resampledFloatingPointSamples);
            cancellationToken.ThrowIfCancellationRequested();

            short[] resampled16bitSamples = AudioTools.ConvertFloatingPointSamplesTo16BitSamples(normalizedResampledFloatingPointSamples);
			// Done signal processing

            cancellationToken.ThrowIfCancellationRequested();

            var instance = Velbebex.SimpleIoC.Current.Resolve<INAudioInstanceManager>().CreateInstance;
			// The file is opened only after all processing and cancellation checks, so a cancelled
			// export does not open the file.
			using (var file = System.IO.File.OpenWrite(filename))
			{
				// The sample rate written is the history's audio export rate, which matches the
				// resampled data.
				instance.SaveAudioToWav(file, resampled16bitSamples, resampled16bitSamples.Length, sampleRateInHz);
			}

		}
	}
}
